using UnityEngine;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>The menus and popups over the home screen: welcome, settings, subscription, rating,
    /// purchase panels, alert/confirm/progress, the connection banner.</summary>
    public static partial class HomeSection
    {
        static IAPUiPrefabs iapIcons;

        static void BuildWelcome(SceneParts scene)
        {
            var welcome = Kit.Add<WelcomePanelScript>("WelcomePanel", scene.Canvas, false);
            Transform t = welcome.transform;
            Localized("WelcomeText", t, "welcome_text", "Welcome! Sign in to keep your puzzles on every device.");
            Kit.Btn("WelcomeFacebookButton", t, welcome.OnFacebookLoginButtonClick, "Login with Facebook");
            Kit.Btn("GuestButton", t, welcome.OnGuestLoginButtonClick, "Play as guest");
            Kit.Btn("PrivacyButton", t, welcome.OnPrivacyButtonCLicked, "Privacy policy");
            Kit.Btn("TermsButton", t, welcome.OnTermsButtonClicked, "Terms of use");
            Kit.Set(scene.UI, "welcomePlanel", welcome.gameObject);
        }

        static void BuildSettings(SceneParts scene)
        {
            var settings = Kit.Add<SettingPanelScript>("SettingsPanel", scene.Canvas, false);
            Transform t = settings.transform;
            Kit.Set(scene.UI, "settingPanel", settings.gameObject);
            Kit.Set(scene.UI, "settingPanelPortrait", Frame("SettingsPortrait", t, "Settings"));
            Kit.Set(scene.UI, "settingPanelLandscape", Frame("SettingsLandscape", t, "Settings"));
            scene.UI.settingPanelLandscape.SetActive(false);

            var sound = Kit.Tog("SoundToggle", t, on => settings.OnVolumeOnOffButton(), true);
            settings.soundToggle = Kit.Slide("VolumeSlider", t, v => settings.OnVolumeSliderClick());
            settings.soundToggle.value = 1f;
            settings.facebookLoginButton = Kit.Btn("FacebookLoginButton", t, settings.OnFacebookLoginClick, "Login with Facebook").gameObject;
            settings.changeAccountButton = Kit.Btn("ChangeAccountButton", t, settings.OnChangeFbAccountButtonClick, "Change account").gameObject;
            settings.userNameText = Kit.Label("UserName", t);
            var subscribe = Kit.Btn("SubscribeButton", t, settings.OnSubscribeButtonClicked, "Subscribe");
            settings.subscriptionPrice = Kit.Label("SubscriptionPrice", subscribe.transform);
            settings.subscriptionID = MonthlyProduct;
            settings.subscriptionMonths = 1;
            var subscribed = Kit.Label("SubscribedImage", t, "Subscribed").gameObject;
            subscribed.SetActive(false);
            var restore = Kit.Btn("RestoreButton", t, settings.OnRestorePurchaseButtonClick, "Restore purchases");
            var restoreIos = Kit.Btn("RestoreActiveButton", t, settings.OnRestorePurchaseButtonClick, "Restore purchases");
            restoreIos.gameObject.AddComponent<HideInAndroid>();
            Kit.Btn("EmailUsButton", t, settings.OnEmailUsClick, "Email us");
            Kit.Label("PlayerId", t).gameObject.AddComponent<PlayerIdLabel>();
            Kit.Label("Version", t).gameObject.AddComponent<VersionLabel>();
            var ghost = Kit.Label("GhostMark", t, "Tester device");
            t.gameObject.AddComponent<VisibleForGhost>().ghostObjects = new[] { ghost.gameObject };
            Kit.Btn("SettingsCloseButton", t, settings.OnCloseButtonClick);

            Kit.Set(settings, "subscribeButtonObject", subscribe.gameObject);
            Kit.Set(settings, "geekwordsImageObject", subscribed);
            Kit.Set(settings, "soundOnOffToggle", sound);
            Kit.Set(settings, "restoreActiveButtonObject", restoreIos.gameObject);
            Kit.Set(settings, "restoreNonActiveButtonObject", restore.gameObject);
        }

        const string MonthlyProduct = "subscription_1month";

        static void BuildSubscription(SceneParts scene)
        {
            var panel = Kit.Add<SubscriptionPanelScript>("SubscriptionPanel", scene.Canvas, false);
            Transform t = panel.transform;
            Kit.Set(scene.UI, "subscriptionPanel", panel);
            Kit.Set(scene.UI, "subscriptionPanelPortrait", Frame("SubscriptionPortrait", t, "Store"));
            Kit.Set(scene.UI, "subscriptionPanelLandscape", Frame("SubscriptionLandscape", t, "Store"));
            scene.UI.subscriptionPanelLandscape.SetActive(false);

            var tabs = t.gameObject.AddComponent<ToggleGroup>();
            foreach (var tab in new[] { "SeasonPassesTab", "SubscriptionTab" })
            {
                var toggle = Kit.Tog(tab, t);
                toggle.group = tabs;
                Kit.Set(panel, char.ToLower(tab[0]) + tab.Substring(1), toggle);
            }

            var passes = Kit.Obj("SeasonPassesContent", t, false).transform;
            Kit.Label("SeasonPassesInfo", passes, "Unlock any season with a season pass.");
            foreach (var pack in new[] { "3", "11", "21" })
            {
                var item = Kit.Img("Passes" + pack, passes).transform;
                Kit.Label("Amount", item, pack + " Season Passes");
                Price(item, "season_passes_" + pack);
            }
            Kit.Set(panel, "seasonPassesContentPanel", passes.gameObject);

            var subs = Kit.Obj("SubscriptionContent", t, false).transform;
            Kit.Label("SubscriptionInfo", subs, "Subscribers play without ads.");
            Price(Kit.Btn("MonthlyButton", subs, panel.OnMonthToMonthSubscriptionButtonClick, "1 month").transform, MonthlyProduct);
            Price(Kit.Btn("SixMonthsButton", subs, panel.OnSixMonthsSubscriptionButtonClick, "6 months").transform, "subscription_6months");
            Price(Kit.Btn("OneYearButton", subs, panel.OnOneYearSubscriptionButtonClick, "1 year").transform, "subscription_1year");
            Kit.Btn("InfoButton", subs, panel.ShowInformation, "Information");
            Kit.Set(panel, "subscriptionContentPanel", subs.gameObject);
            Kit.Set(panel, "priceTagText", Kit.Label("PriceTag", subs));
            Kit.Set(panel, "priceTagProduct", MonthlyProduct);

            var info = Kit.Img("InformationPanel", t).transform;
            info.gameObject.SetActive(false);
            Kit.Label("InformationText", info, "Subscriptions renew automatically unless cancelled in your store account.");
            Kit.Btn("InfoCloseButton", info, panel.HideInformation);
            Kit.Set(panel, "informationPanel", info.gameObject);
            Kit.Set(panel, "iapPrefabSettings", IapIcons());
            Kit.Btn("SubscriptionCloseButton", t, panel.OnCloseButtonClick);
        }

        /// <summary>A panel's portrait or landscape frame (OrientationManager swaps them) with its title.</summary>
        static GameObject Frame(string name, Transform parent, string title)
        {
            var frame = Kit.Img(name, parent);
            Kit.Label(name.EndsWith("Portrait") ? "PortraitTitle" : "LandscapeTitle", frame.transform, title);
            return frame.gameObject;
        }

        /// <summary>A price tag showing the store's price for productId.</summary>
        static void Price(Transform parent, string productId)
        {
            var price = Kit.Add<ProductPriceUI>("Price", parent);
            Kit.Set(price, "productId", productId);
            Kit.Set(price, "label", price.gameObject.AddComponent<Text>());
        }

        /// <summary>The product icons the purchase panels show (blank placeholders).</summary>
        static IAPUiPrefabs IapIcons()
        {
            if (iapIcons == null)
            {
                iapIcons = ScriptableObject.CreateInstance<IAPUiPrefabs>();
                foreach (var id in new[] { "season_passes_3", "season_passes_11", "season_passes_21" })
                {
                    iapIcons.productIcons.Add(new IAPUiPrefabs.ProductIcon { productId = id, icon = Kit.Blank(id) });
                }
            }
            return iapIcons;
        }

        static void BuildRating(SceneParts scene)
        {
            var rating = Kit.Add<RatingDialog>("RatingDialog", scene.Canvas, false);
            Kit.Label("RatingText", rating.transform, "Enjoying the game? Rate us!");
            for (int star = 1; star <= 5; star++)
            {
                var button = Kit.Btn("Star" + star, rating.transform);
                var starButton = button.gameObject.AddComponent<RatingStarButton>();
                starButton.star = star;
                starButton.controller = rating;
                button.onClick.AddListener(starButton.OnPressEvent);
            }
            var confirm = Kit.Add<RatingConfirmDialog>("RatingConfirmDialog", scene.Canvas, false);
            Kit.Label("RatingConfirmText", confirm.transform, "Tell us how we can do better?");
            Kit.Btn("RateEmailUsButton", confirm.transform, confirm.EmailUs, "Email us");
            Kit.Btn("RateNotNowButton", confirm.transform, confirm.NotNow, "Not now");
            rating.confirmDialog = confirm;
            Kit.Set(scene.UI, "ratingDialog", rating);
        }

        static void BuildPurchasePanels(SceneParts scene)
        {
            var done = Kit.Add<PurchaseCompletePanelScript>("PurchaseCompletePanel", scene.Canvas, false);
            Kit.Label("PurchaseCompleteText", done.transform, "Purchase complete! Log in with Facebook to keep your puzzles safe.");
            Kit.Btn("PurchaseFacebookButton", done.transform, done.OnFacebookLoginButtonClick, "Login with Facebook");
            Kit.Btn("PurchaseNotNowButton", done.transform, done.OnNotNowButtonClick, "Not now");
            Kit.Btn("PurchaseCloseButton", done.transform, done.OnCloseButtonClick);
            Kit.Set(scene.UI, "purchaseComplete", done.gameObject);

            var warning = Kit.Add<PurchaseWarningPanel>("PurchaseWarningPanel", scene.Canvas, false);
            Kit.Label("PurchaseWarningText", warning.transform, "You are not logged in: log in with Facebook to keep your purchases.");
            Kit.Btn("WarningFacebookButton", warning.transform, warning.OnFacebookLoginButtonClick, "Login with Facebook");
            var no = Kit.Btn("WarningNoButton", warning.transform, () => scene.UI.IsEnablePurchaseWarningPanel = false, "No");
            Kit.Set(warning, "noButton", no);
            Kit.Set(scene.UI, "purchaseWarning", warning);

            var passes = Kit.Add<PurchasePassesCompletePanel>("PassesCompletePanel", scene.Canvas, false);
            var icon = Kit.Img("PassIcon", passes.transform);
            icon.sprite = Kit.Blank("season_pass_icon");
            Kit.Set(passes, "iconPassAnimator", icon.gameObject.AddComponent<Animator>());
            Kit.Set(passes, "animationEventListener", icon.gameObject.AddComponent<AnimatioEventListener>());
            Kit.Set(passes, "passesImage", icon);
            Kit.Set(passes, "purchasedPassesText", Kit.Label("PurchasedPassesText", passes.transform));
            Kit.Set(passes, "iapIconSettings", IapIcons());
            Kit.Btn("PassesCompleteCloseButton", passes.transform, passes.OnCloseClicked);
            Kit.Set(scene.UI, "purchasePassesCompletePanel", passes);

            var leaderboard = Kit.Img("FbLeaderboard", scene.Canvas).gameObject;
            leaderboard.SetActive(false);
            Kit.Set(scene.UI, "fbLeaderboard", leaderboard);
        }

        static void BuildAlerts(SceneParts scene)
        {
            Kit.Set(scene.UI, "alertPanel", Alert(scene, "Alert", false));
            Kit.Set(scene.UI, "confirmPanel", Alert(scene, "Confirm", true));

            var progress = Kit.Img("ProgressPanel", scene.Canvas).gameObject;
            progress.SetActive(false);
            Spinner("ProgressSpinner", progress.transform).SetActive(true);
            Kit.Label("ProgressText", progress.transform, "Loading...");
            Kit.Set(scene.UI, "progressPanel", progress);

            // Always active: ConnectionStateUIService finds it with FindObjectOfType; its animator's
            // "visible" bool is the banner's state.
            var banner = Kit.Add<ConnectionLostPanel>("ConnectionLostBanner", scene.Canvas);
            Kit.Label("ConnectionLostText", banner.transform, "No connection");
            Kit.Set(banner, "anim", banner.gameObject.AddComponent<Animator>());
        }

        /// <summary>An AlertPanel named "{kind}Panel"; the confirm one has an OK button.</summary>
        static AlertPanel Alert(SceneParts scene, string kind, bool withOk)
        {
            var alert = Kit.Add<AlertPanel>(kind + "Panel", scene.Canvas, false);
            Transform t = alert.transform;
            Kit.Set(alert, "alertText", Kit.Label(kind + "Text", t));
            Kit.Set(alert, "closeButtonObject", Kit.Btn(kind + "CloseButton", t, scene.UI.CloseAlertPanel).gameObject);
            Kit.Set(alert, "progressObject", Spinner(kind + "Progress", t));
            if (withOk)
            {
                alert.okButton = Kit.Btn(kind + "OkButton", t, null, "OK");
            }
            return alert;
        }
    }
}
