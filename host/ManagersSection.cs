/*
 * Builds the manager components under scene.Managers and then registers the store products.
 * Templates go under an inactive ManagerPrefabs holder, which EffectsCanvas also receives, so they
 * stay out of the active hierarchy. Build fills the audio clips from the clip-name constants,
 * loads the localization text from disk, and ends with the effects canvas and the product list. It
 * needs scene.Managers to be set before it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// The scene's manager objects: audio with its two sources and clips, the localization CSV,
    /// the puzzle XML parsers, the preview-grid generator, ads, analytics, the player service
    /// starter, the API data loader and the season-pass effects canvas.
    /// </summary>
    public static class ManagersSection
    {
        public static void Build(SceneParts scene)
        {
            Transform managers = scene.Managers;
            // The third argument false leaves the holder inactive, so the preview cell and the
            // flying pass icon built under it serve only as templates.
            Transform prefabs = Kit.Obj("ManagerPrefabs", managers, false).transform;

            var audio = Kit.Add<AudioManager>("AudioManager", managers);
            audio.gameObject.AddComponent<AudioSource>();
            audio.gameObject.AddComponent<AudioSource>();
            audio.menuLoop = new AudioClip("menuloop");
            audio.inGameLoop = new AudioClip("ingameloop");
            // Builds one clip per distinct value of the public static fields of AUDIO_CLIP_NAMES.
            // The cast requires each such field to hold a string, and Distinct means two constants
            // with the same text produce a single clip.
            audio.clips = typeof(AUDIO_CLIP_NAMES).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (string)f.GetValue(null)).Distinct().Select(n => new AudioClip(n)).ToArray();

            var csv = Kit.Add<CSVParserScript>("CSVParser", managers);
            // The CSV is read from Resources/Localization.csv under the running program's base
            // directory. If the file is missing, File.ReadAllText throws and the rest of Build
            // never runs.
            csv.csvFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv")));

            Kit.Add<XmlParser>("XmlParser", managers);
            Kit.Add<_UI_XmlParser>("UIXmlParser", managers);
            var preview = Kit.Add<_UI_GridGenerator>("UIGridGenerator", managers);
            preview.cellPrefab = Kit.Img("PreviewCell", prefabs).gameObject;

            Kit.Add<UnityAdsManager>("UnityAdsManager", managers);
            Kit.Add<UnityAnalyticManagerScript>("UnityAnalytics", managers);
            Kit.Add<PlayerServiceInitializer>("PlayerServiceInitializer", managers);
            Kit.Add<LoadApiDataManager>("LoadApiDataManager", managers);
            EffectsCanvas(managers, prefabs);
            StoreProducts();
        }

        /// <summary>What the billing stand-in's store lists, with prices; it never reports a purchase as paid.</summary>
        static void StoreProducts()
        {
            // Six products in all: three subscriptions and three consumable pass bundles.
            Product("subscription_1month", ProductType.Subscription, "Monthly subscription", 4.99m);
            Product("subscription_6months", ProductType.Subscription, "6 months subscription", 19.99m);
            Product("subscription_1year", ProductType.Subscription, "Yearly subscription", 29.99m);
            Product("season_passes_3", ProductType.Consumable, "3 season passes", 2.99m);
            Product("season_passes_11", ProductType.Consumable, "11 season passes", 9.99m);
            Product("season_passes_21", ProductType.Consumable, "21 season passes", 17.99m);
        }

        static void Product(string id, ProductType type, string title, decimal price)
        {
            // The price string uses the invariant culture, so 4.99m always becomes "$4.99" and
            // never "$4,99". The title doubles as the description, and the currency is fixed to
            // USD.
            var metadata = new ProductMetadata("$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture), title, title, "USD", price);
            CodelessIAPStoreListener.Instance.AddProduct(new Product(new ProductDefinition(id, type), metadata));
        }

        /// <summary>The green season-pass counter that passes fly to after a purchase (hidden: alpha 0).</summary>
        static void EffectsCanvas(Transform managers, Transform prefabs)
        {
            var effects = Kit.Add<UiEffectsCanvasManager>("UiEffectsCanvas", managers);
            effects.gameObject.AddComponent<Canvas>();
            var green = Kit.Add<CanvasGroup>("GreenPasses", effects.transform);
            // Alpha 0 makes ScreenPrinter.Hidden treat the counter and all its children as hidden.
            // They stay absent from the screen text and from Clickables until the alpha is raised.
            green.alpha = 0;
            var icon = Kit.Img("GreenPassIcon", green.transform);
            var amount = Kit.Label("GreenPassesAmount", green.transform);
            var fly = Kit.Add<FlyedUiObject>("IconPass", prefabs);
            // Kit.Set fills a member by its string name; here the flying icon's Image sits on the
            // template object itself.
            Kit.Set(fly, "iconImage", fly.gameObject.AddComponent<Image>());
            Kit.Set(effects, "greenObjectCanvasGroup", green);
            // Flying icons are parented directly under the effects canvas object.
            Kit.Set(effects, "iconPassParent", effects.transform);
            Kit.Set(effects, "iconPassPrefab", fly.gameObject);
            Kit.Set(effects, "iconPassGreenTransform", icon.transform);
            Kit.Set(effects, "passesAmountGreenText", amount);
            Kit.Set(effects, "iconpassGreenAnimator", icon.gameObject.AddComponent<Animator>());
            Kit.Set(effects, "textpassGreenAnimator", amount.gameObject.AddComponent<Animator>());
        }
    }
}
