// Stands in for the UnityCookies helper: cookies from a response's SET-COOKIE header, and the
// Cookie request header built from them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class UnityCookies
{
    public static Dictionary<string, string> ParseCookies(WWW www)
    {
        var cookies = new Dictionary<string, string>();
        string header;
        if (www.responseHeaders == null || !www.responseHeaders.TryGetValue("SET-COOKIE", out header))
        {
            return cookies;
        }
        // Cookies are split on newlines and commas; a piece whose first part holds no "name=" (an
        // expires date's tail) is skipped, as are the attributes after ';'.
        foreach (string piece in header.Split('\n', ','))
        {
            string pair = piece.Split(';')[0];
            int eq = pair.IndexOf('=');
            if (eq > 0 && !pair.Substring(0, eq).Trim().Contains(' '))
            {
                cookies[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
        }
        return cookies;
    }

    public static Dictionary<string, string> GetCookieRequestHeader(Dictionary<string, string> cookies)
    {
        return new Dictionary<string, string> { { "Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)) } };
    }
}
