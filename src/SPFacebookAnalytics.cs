/*
 * Static wrappers that log app events through FB.LogAppEvent, each filling a fresh dictionary
 * keyed by SDK parameter names. Methods taking a price pass it as the value to sum, and their
 * currency defaults to USD. Rated and SpentCredits sum the rating and the credits, and the other
 * fixed events pass null. Boolean inputs are sent as the integers 1 or 0. LogEvent forwards any
 * event name and parameters unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public static class SPFacebookAnalytics  {


	/// <summary>
	/// Forwards straight to the SDK's app activation call, with no parameters.
	/// </summary>
	public static void ActivateApp() {
		Facebook.Unity.FB.ActivateApp();
	}


	public static void AchievedLevel(int level) {
		var Param = new Dictionary<string, object>();
		// The level goes in only as a parameter, never as the summed value.
		Param [AppEventParameterName.Level] = level;

		Facebook.Unity.FB.LogAppEvent(AppEventName.AchievedLevel, null, Param);
	}

	public static void AddedPaymentInfo(bool IsPaymentInfoAvailable) {
		var Param = new Dictionary<string, object>();
		// The flag is sent as an int, 1 for true and 0 for false, not as a bool.
		int IsPaymentInfoAvailableInt = 0;
		if(IsPaymentInfoAvailable) {
			IsPaymentInfoAvailableInt = 1; 
		}
		Param [AppEventParameterName.PaymentInfoAvailable] = IsPaymentInfoAvailableInt;

		Facebook.Unity.FB.LogAppEvent(AppEventName.AddedPaymentInfo, null, Param);
	}

	/// <summary>
	/// The price becomes the event's summed value, and currency is only a parameter;
	/// AddedToCart(0.99f, "sku1", "item") logs 0.99 with currency USD.
	/// </summary>
	public static void AddedToCart(float price, string id, string type, string currency = "USD") {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.ContentID] = id;
		Param [AppEventParameterName.ContentType] = type;
		Param [AppEventParameterName.Currency] = currency;

		Facebook.Unity.FB.LogAppEvent(AppEventName.AddedToCart, price, Param);
	}

	/// <summary>
	/// Same parameters and value as AddedToCart, under the wishlist event.
	/// </summary>
	public static void AddedToWishlist(float price,string id, string type, string currency = "USD") {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.ContentID] = id;
		Param [AppEventParameterName.ContentType] = type;
		Param [AppEventParameterName.Currency] = currency;

		Facebook.Unity.FB.LogAppEvent(AppEventName.AddedToWishlist, price, Param);
	}
	public static void CompletedRegistration(string RegistrationMethod) {
		var Param = new Dictionary<string, object>();
		// The registration method string is passed as given, with no summed value.
		Param [AppEventParameterName.RegistrationMethod] = RegistrationMethod;

		Facebook.Unity.FB.LogAppEvent(AppEventName.CompletedRegistration, null, Param);
	}

	/// <summary>
	/// Success is sent as 1 or 0 next to the content id.
	/// </summary>
	public static void CompletedTutorial(bool IsIsSuccsessed,string ContentId) {
		var Param = new Dictionary<string, object>();
		int IsSuccssesedInt = 0;
		if(IsIsSuccsessed) {
			IsSuccssesedInt = 1; 
		}

		Param [AppEventParameterName.Success] = IsSuccssesedInt;
		Param [AppEventParameterName.ContentID] = ContentId;

		Facebook.Unity.FB.LogAppEvent(AppEventName.CompletedTutorial, null, Param);
	}

	/// <summary>
	/// Sends type, id, item count, the payment flag as 1 or 0, and currency, with price summed;
	/// price 9.99 with 3 items and payment true logs 9.99 with NumberOfItems 3 and
	/// PaymentInfoAvailable 1.
	/// </summary>
	public static void InitiatedCheckout(float price, int itemsCount,string ContentType,string ContentId,bool IsPaymentInfoAvailable,string Currency = "USD") {
		var Param = new Dictionary<string, object>();
		int IsPaymentInfoAvailableInt = 0;
		if(IsPaymentInfoAvailable) {
			IsPaymentInfoAvailableInt = 1; 
		}
		Param [AppEventParameterName.ContentType] = ContentType;
		Param [AppEventParameterName.ContentID] = ContentId;
		Param [AppEventParameterName.NumberOfItems] = itemsCount;
		Param [AppEventParameterName.PaymentInfoAvailable] = IsPaymentInfoAvailableInt;
		Param [AppEventParameterName.Currency] = Currency;

		Facebook.Unity.FB.LogAppEvent(AppEventName.InitiatedCheckout, price, Param);
	}

	/// <summary>
	/// Same fields as InitiatedCheckout except the payment flag.
	/// </summary>
	public static void Purchased(float price, int itemsCount,string ContentType,string ContentId,string Currency = "USD") {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.NumberOfItems] = itemsCount;
		Param [AppEventParameterName.ContentType] = ContentType;
		Param [AppEventParameterName.ContentID] = ContentId;
		Param [AppEventParameterName.Currency] = Currency;

		Facebook.Unity.FB.LogAppEvent(AppEventName.Purchased, price, Param);
	}

	/// <summary>
	/// The int rating is the summed value, converted implicitly to the nullable float, and
	/// MaxRating gives its scale; 4 of 5 logs value 4 with MaxRatingValue 5.
	/// </summary>
	public static void Rated(int Rating,string ContentType,string ContentId,int MaxRating) {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.ContentType] = ContentType;
		Param [AppEventParameterName.ContentID] = ContentId;
		Param [AppEventParameterName.MaxRatingValue] = MaxRating;
		Facebook.Unity.FB.LogAppEvent(AppEventName.Rated, Rating, Param);
	}


	/// <summary>
	/// Sends the search text and success as 1 or 0, with no summed value.
	/// </summary>
	public static void Searched(string ContentType,string SearchString,bool IsIsSuccsessed) {
		var Param = new Dictionary<string, object>();
		int IsSuccssesedInt = 0;
		if(IsIsSuccsessed) {
			IsSuccssesedInt = 1; 
		}
		Param [AppEventParameterName.ContentType] = ContentType;
		Param [AppEventParameterName.SearchString] = SearchString;
		Param [AppEventParameterName.Success] = IsSuccssesedInt;
		Facebook.Unity.FB.LogAppEvent(AppEventName.Searched, null, Param);
	}

	/// <summary>
	/// The credit amount is the summed value, and no currency parameter is set.
	/// </summary>
	public static void SpentCredits(float credit,string ContentType,string ContentId) {
		var Param = new Dictionary<string, object>();
		Param[AppEventParameterName.ContentType] = ContentType;
		Param[AppEventParameterName.ContentID] = ContentId;
		Facebook.Unity.FB.LogAppEvent(AppEventName.SpentCredits, credit, Param);
	}

	public static void UnlockedAchievement(string Describtion) {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.Description] = Describtion;
		Facebook.Unity.FB.LogAppEvent(AppEventName.UnlockedAchievement, null, Param);
	}

	/// <summary>
	/// Passes its arguments straight through, so callers can log custom event names; by default
	/// both the value and the parameters are null.
	/// </summary>
	public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string,object> parameters = null)
	{
		Facebook.Unity.FB.LogAppEvent(logEvent, valueToSum, parameters);
	}

	/// <summary>
	/// The price is summed, while type, id and currency go in as parameters.
	/// </summary>
	public static void ViewedContent(float price,string ContentType,string ContentId,string Currency = "USD") {
		var Param = new Dictionary<string, object>();
		Param [AppEventParameterName.ContentType] = ContentType;
		Param [AppEventParameterName.ContentID] = ContentId;
		Param [AppEventParameterName.Currency] = Currency;
		Facebook.Unity.FB.LogAppEvent(AppEventName.ViewedContent, price, Param);
	}

}
