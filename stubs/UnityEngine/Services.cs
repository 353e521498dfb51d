// Part of the Unity engine stand-in: Animator, AudioSource, Analytics, Advertisements, Purchasing, Social, Android interop (the device).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string currentState = "";
        public string stateDescription =>
            string.Join(", ", new[] { currentState }.Concat(bools.Select(b => b.Key + "=" + (b.Value ? "true" : "false"))).Where(s => s != ""));

        public void SetTrigger(string name)
        {
            // In Unity a trigger only sets a parameter for the state machine's transitions; here
            // the trigger name itself becomes the reported state and nothing is animated.
            currentState = name;
            EngineHost.Record("animator " + this.name + ": " + name);
        }
        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            EngineHost.Record("animator " + this.name + ": " + name + "=" + (value ? "true" : "false"));
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer and normalizedTime are ignored, unlike Unity.
            currentState = stateName;
            EngineHost.Record("animator " + this.name + ": play " + stateName);
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip clipValue;
        public AudioClip clip { get => clipValue; set => clipValue = value; }
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
            if (clipValue != null) EngineHost.Record("play " + clipValue.name);
        }
        /// <summary>
        /// Stop, Pause and UnPause do nothing, and volume and loop are never read; in Unity they
        /// change what is heard.
        /// </summary>
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) EngineHost.Record("play " + clip.name);
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; } = new LocalPlatform();

        sealed class LocalPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new LocalUser();
        }

        sealed class LocalUser : ILocalUser
        {
            public string id => "0";
            /// <summary>
            /// Authentication always fails here, reported on the next frame, and id is fixed; in
            /// Unity the outcome comes from the platform's social service.
            /// </summary>
            public void Authenticate(Action<bool> callback) => Runtime.nextFrame.Add(() => callback?.Invoke(false));
        }
    }

    public class AndroidJavaObject
    {
        internal readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default;
        }
        public void CallStatic(string methodName, params object[] args) => Record(methodName, args);
        public void Call(string methodName, params object[] args) => Record(methodName, args);
        void Record(string methodName, object[] args) =>
            EngineHost.Record("android " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : a?.ToString() ?? "null")) + ")");
        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) => EngineHost.Record("analytics " + customEventName);
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            EngineHost.Record("analytics " + customEventName + " " + JsonConvert.SerializeObject(eventData));
        public static void Transaction(string productId, decimal amount, string currency) =>
            EngineHost.Record("analytics transaction " + productId + " " + amount + " " + currency);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    // The ad stand-in: ready once initialized; every ad is watched to the end.
    public static class Advertisement
    {
        static bool initialized;
        public static void Initialize(string gameId, bool testMode) => initialized = true;
        public static bool IsReady() => initialized;
        public static void Show(string placementId, ShowOptions showOptions)
        {
            EngineHost.Record("ad shown");
            Action<ShowResult> callback = showOptions?.resultCallback;
            if (callback != null) Runtime.nextFrame.Add(() => callback(ShowResult.Finished));
        }
        internal static void Reset() => initialized = false;
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    // The billing stand-in's product: listed with its price, never owned.
    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    // The billing stand-in's store: the products it lists (the host lists them), none ever paid.
    public class CodelessIAPStoreListener
    {
        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        public static CodelessIAPStoreListener Instance { get; } = new CodelessIAPStoreListener();
        public void AddProduct(Product product) => products[product.definition.id] = product;
        public Product GetProduct(string productID) => productID != null && products.TryGetValue(productID, out Product p) ? p : null;
    }
}
