// Part of the Unity engine stand-in: WWW over a shared HttpClient (and file:// URLs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });
        static int inFlight;
        internal static int InFlight => Volatile.Read(ref inFlight);

        volatile bool done;
        string errorValue;
        byte[] bytesValue = Array.Empty<byte>();
        Dictionary<string, string> headersValue = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Texture2D textureValue;

        public string url { get; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref inFlight);
            var requestHeaders = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            Task.Run(() => Fetch(postData, requestHeaders));
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path)) bytesValue = await File.ReadAllBytesAsync(path, cancel.Token);
                    else errorValue = "Cannot connect to destination host";
                    return;
                }
                using var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content == null) continue;
                        request.Content.Headers.Remove("Content-Type");
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                bytesValue = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                var hs = new Dictionary<string, string>();
                foreach (var h in response.Headers.Concat(response.Content.Headers))
                    hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                int code = (int)response.StatusCode;
                string status = code + " " + (response.ReasonPhrase ?? ((HttpStatusCode)code).ToString());
                hs["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + status;
                headersValue = hs;
                if (code < 200 || code > 299) errorValue = status;
            }
            catch (Exception e)
            {
                errorValue = e is OperationCanceledException ? "Request aborted" : Message(e);
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref inFlight);
            }
        }

        static string Message(Exception e)
        {
            while (e.InnerException != null && e is HttpRequestException == false) e = e.InnerException;
            return e.InnerException?.Message ?? e.Message;
        }

        public override bool keepWaiting => !done;
        public string error => done ? errorValue : null;
        public byte[] bytes => done ? bytesValue : Array.Empty<byte>();
        public string text
        {
            get
            {
                if (!done) return "";
                bool bom = bytesValue.Length >= 3 && bytesValue[0] == 0xEF && bytesValue[1] == 0xBB && bytesValue[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(bytesValue, 3, bytesValue.Length - 3) : Encoding.UTF8.GetString(bytesValue);
            }
        }
        public Dictionary<string, string> responseHeaders => done ? headersValue : new Dictionary<string, string>();

        public Texture2D texture
        {
            get
            {
                if (textureValue == null) { textureValue = new Texture2D(1, 1); LoadImageIntoTexture(textureValue); }
                return textureValue;
            }
        }

        // Reads the size from a PNG header; anything else stays a 1x1 placeholder (nothing is drawn).
        public void LoadImageIntoTexture(Texture2D tex)
        {
            byte[] b = bytes;
            // Unity decodes JPG as well as PNG and loads the pixels; here only the size fields of
            // the PNG header are read.
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                tex.width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                tex.height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
            }
            else
            {
                tex.width = 1;
                tex.height = 1;
            }
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }

        public static string EscapeURL(string s) => s == null ? null : System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
    }
}

namespace UnityEngine.Networking
{
    // Named by `using` only; the namespace needs a type to exist.
    internal static class NamespaceMarker { }
}
