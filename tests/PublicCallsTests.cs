/*
 * Calls public helpers directly and checks their results or the engine host's records. Analytics
 * calls become record lines with their value and parameters, and a failed social sign-in leaves no
 * user. The string and list extensions convert, escape and skip duplicates. EngineTest gives each
 * test a fresh engine, so TakeRecords holds only this test's lines.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Public calls src never makes itself (SPFacebookAnalytics, SocialNetworkManager, StringExt, ListExt).</summary>
[Collection("Engine")]
public class PublicCallsTests : EngineTest
{
    [Fact]
    public void FacebookAnalyticsLogsAppEventsWithTheirValueAndParameters()
    {
        SPFacebookAnalytics.ActivateApp();
        SPFacebookAnalytics.AchievedLevel(3);
        SPFacebookAnalytics.AddedPaymentInfo(true);
        SPFacebookAnalytics.Purchased(4.99f, 1, "season", "s2");
        SPFacebookAnalytics.Rated(4, "app", "crossword", 5);
        // Each call writes one record line. A value appears only for the purchase and rate events,
        // and the true payment-info flag is logged as 1.
        Assert.Equal(new List<string>
        {
            "facebook activate app",
            "facebook event fb_mobile_level_achieved {fb_level=3}",
            "facebook event fb_mobile_add_payment_info {fb_payment_info_available=1}",
            "facebook event fb_mobile_purchase 4.99 {fb_num_items=1, fb_content_type=season, fb_content_id=s2, fb_currency=USD}",
            "facebook event fb_mobile_rate 4 {fb_content_type=app, fb_content_id=crossword, fb_max_rating_value=5}",
        }, EngineHost.TakeRecords());
    }

    [Fact]
    public void AuthentificateKeepsNoUserAfterTheSignInFails()
    {
        var manager = SocialNetworkManager.Instance;
        manager.Authentificate();
        // Two frames let the sign-in attempt fail and its handler run before the private userID
        // field is read through reflection.
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.Null(typeof(SocialNetworkManager).GetField("userID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager));
    }

    [Fact]
    public void StringHelpersConvertHexDatesUrlsAndReplacements()
    {
        Assert.Equal("4869", "Hi".ToHexString());
        Assert.Equal("Hi!", "Hi!".ToHexString().FromHexString());
        // An odd-length hex string drops its last digit, so "486" decodes only 48, which is "H".
        Assert.Equal("H", "486".FromHexString());
        Assert.Throws<FormatException>(() => "zz".FromHexString());

        DateTime time = "2024-03-05 14:30:00".ToDateTimeUTC();
        Assert.Equal(DateTimeKind.Utc, time.Kind);
        Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), time);
        // An empty string gives DateTime.MinValue rather than throwing.
        Assert.Equal(DateTime.MinValue, "".ToDateTimeUTC());

        // The result is lower-cased so either hex case in the escapes passes.
        Assert.Equal("a%20b%2bc", "a b+c".WWWEscapeURL().ToLowerInvariant());
        Assert.Equal("a\nb", "a\\nb".Unescape());
        Assert.Equal("", ((string)null).Unescape());
        Assert.Equal("Hi Ann, 2 stars", "Hi {name}, {n} stars".ReplaceValues(new Dictionary<string, string> { { "{name}", "Ann" }, { "{n}", "2" } }));
        Assert.Equal(new[] { "a", "b" }, "ab".ToStringArray());
        Assert.Equal("a-b", new[] { "a", "b" }.Join("-"));
    }

    [Fact]
    public void AddIfNotExistAddsEachValueOnce()
    {
        var list = new List<string> { "c1" };
        // A value already present is skipped, so the list keeps first-insertion order.
        list.AddIfNotExist("c1");
        list.AddIfNotExist("c2");
        Assert.Equal(new List<string> { "c1", "c2" }, list);
    }
}
