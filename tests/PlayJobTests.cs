/*
 * Runs the game as a separate host process through HostRunner, sending lists of typed commands
 * such as click, screen and rotate. Each test then checks the text screens the process prints
 * back. Steps flattens command strings and helper sequences into one argument list, and Type and
 * Word turn answers into key clicks and cell taps. Row, Line and Keys pick parts out of a printed
 * screen. Tests that call Run twice on one runner check what the second run still sees from the
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Playing, hints, My Puzzles, the store and the play area's orientation, through the host process and its typed commands.</summary>
public class PlayJobTests
{
    // The Green Door (p1, today's first-time puzzle): across CORAL, EASEL, TUNIC on rows 1, 3, 5;
    // down CHEST, RESIN, LILAC in columns 1, 3, 5.
    static readonly string[] OpenGreenDoor = { "click TodayPuzzle 1", "click PlayDailyButton" };

    static IEnumerable<string> Type(string letters)
    {
        // Each letter becomes a click on its key, so "AL" gives click Key_A then click Key_L.
        return letters.Select(c => "click Key_" + c);
    }

    /// <summary>Taps the cell (a second tap selects its down word), then types the letters.</summary>
    static IEnumerable<string> Word(string cell, int taps, string letters)
    {
        // For example, Word("Cell_3_5", 2, "EI") yields two clicks on Cell_3_5, then Key_E and
        // Key_I.
        return Enumerable.Repeat("click " + cell, taps).Concat(Type(letters));
    }

    static object[] Steps(params object[] parts)
    {
        // Command sequences are spread in place and any other part, such as "screen", stays a
        // single step, so Run gets one flat list in order.
        return parts.SelectMany(p => p is IEnumerable<string> list ? list.Cast<object>() : new[] { p }).ToArray();
    }

    /// <summary>Row y of the grid as letter+mark pairs, e.g. "C=O=R=A=L+".</summary>
    static string Row(string screen, int y)
    {
        string[] lines = screen.Split('\n');
        // Rows are counted from the column-number header line, so row y is the y-th line below it.
        int header = System.Array.FindIndex(lines, l => l.Contains("1     2     3     4     5"));
        // Digits, whitespace and the > marker are stripped, leaving only the letter and mark
        // pairs.
        return Regex.Replace(lines[header + y], @"[\d\s>]", "");
    }

    static string Line(string screen, string start)
    {
        // Returns the first line whose trimmed text begins with start, such as a button's line.
        // First throws if there is none.
        return screen.Split('\n').First(l => l.TrimStart().StartsWith(start));
    }

    static int Keys(string screen)
    {
        // Counts the keyboard key buttons on a screen. Hints that remove keys lower this count.
        return Regex.Matches(screen, @"Key_\w \[Button\]").Count;
    }

    [Fact]
    public void SolveAPuzzleAcrossARestartToTheNextEpisode()
    {
        using var r = new HostRunner();
        // The first screen shows CORLA in row 1 and no correct-word sound. Retyping the last two
        // cells as AL gives CORAL, whose screen holds the tile-removal and correct-word sounds.
        string[] s = HostRunner.Screens(r.Run(Steps(OpenGreenDoor, Type("CORLA"), "screen",
            "click Cell_4_1", "click Cell_5_1", Type("AL"), "screen", "click BackButton")));
        Assert.Equal("C*O*R*L*A*", Row(s[0], 1));
        Assert.DoesNotContain("play correctword", s[0]);
        Assert.Equal("C+O+R+A+L+", Row(s[1], 1));
        Assert.Contains("play removetile", s[1]);
        Assert.Contains("play correctword", s[1]);

        // The second run resumes with row 1 as it was left and fills EASEL and TUNIC. The
        // second-tap entries HS, EI and IA then fill the empty cells of CHEST, RESIN and LILAC.
        s = HostRunner.Screens(r.Run(Steps("click ResumeButton", "screen", Word("Cell_1_3", 1, "EASEL"), Word("Cell_1_5", 1, "TUNIC"),
            Word("Cell_1_5", 1, "HS"), Word("Cell_3_5", 2, "EI"), Word("Cell_5_5", 2, "IA"), "screen", "click NextButton", "screen")));
        Assert.Equal("C+O+R+A+L+", Row(s[0], 1));
        Assert.Equal("C=O=R=A=L+", Row(s[1], 1));
        Assert.Equal("T=U=N=I=C+", Row(s[1], 5));
        // The solved puzzle shows the next-episode portrait, the hint button relabelled NEXT
        // EPISODE and the rating dialog. NextButton then opens an episode with an empty row 1.
        Assert.Contains("NextEpisodePortrait", s[1]);
        Assert.Contains("HintButton [Button] \"NEXT EPISODE\"", s[1]);
        Assert.Contains("RatingDialog", s[1]);
        Assert.Contains("Title \"Roots and Rain\"", s[2]);
        Assert.Equal("_*_*_*_*_*", Row(s[2], 1));
    }

    [Fact]
    public void HintsPlaceATileAfterAnAdRemoveThreeKeysAndAskAFriend()
    {
        using var r = new HostRunner();
        // Three hints in a row, then SubscribeButton, which must land on the selected subscription
        // tab.
        string[] s = HostRunner.Screens(r.Run(Steps(OpenGreenDoor, "screen", "click HintButton", "click OneTileButton", "screen",
            "click HintButton", "click ThreeTilesButton", "screen", "click HintButton", "click AskFriendButton", "screen",
            "click SubscribeButton", "screen")));
        Assert.Equal("_*_*_*_*_*", Row(s[0], 1));
        int ad = s[1].IndexOf("ad shown");
        // The ad record must appear before the one-tile hint sound, so the tile is placed only
        // after the ad.
        Assert.True(ad > 0 && ad < s[1].IndexOf("play hint_1placed"), s[1]);
        Assert.Equal("C*_*_*_*_*", Row(s[1], 1));
        // The one-tile hint leaves one key fewer, and the three-tile hint removes three more.
        Assert.Equal(Keys(s[0]) - 1, Keys(s[1]));
        Assert.Contains("ad shown", s[2]);
        Assert.Equal(Keys(s[1]) - 3, Keys(s[2]));
        // Ask-a-friend posts the selected clue, 1 Across, with its text.
        Assert.Contains("facebook post Can you help me with 1 Across: Reef builder of warm seas", s[3]);
        Assert.Contains("SubscriptionTab [x]", s[4]);
    }

    [Fact]
    public void MyPuzzlesToAnEpisodeThenResumeIt()
    {
        using var r = new HostRunner();
        // Every part is a plain string, so Steps is not needed. The run opens a title and a
        // season, types C into an episode, backs out and reopens it to find the letter kept.
        string[] s = HostRunner.Screens(r.Run("click MyPuzzlesButton", "screen", "click The Moss Lantern", "click First Light", "screen",
            "click The Green Door", "click Key_C", "click BackButton", "screen", "click The Green Door", "screen"));
        Assert.Contains("The Moss Lantern [Button]", s[0]);
        Assert.DoesNotContain("Pebble and Quill", s[0]);
        Assert.Contains("\"The Green Door\" \"E01\"", s[1]);
        Assert.Contains("\"Roots and Rain\" \"E02\"", s[1]);
        Assert.Contains("\"4.76", Line(s[2], "The Green Door [Button]"));
        Assert.Contains("Title \"The Green Door\"", s[3]);
        Assert.Equal("C*_*_*_*_*", Row(s[3], 1));
    }

    [Fact]
    public void BuyASeasonWithAPassThatStaysOwnedAfterARestart()
    {
        using var r = new HostRunner();
        string[] s = HostRunner.Screens(r.Run("click StoreButton", "click The Moss Lantern", "click BuyButton 2", "screen",
            "click ConfirmOkButton", "screen", "click PurchaseNotNowButton", "screen"));
        Assert.Contains("Unlock with a season pass", Line(s[0], "Long Shadows [Button]"));
        Assert.Contains("ConfirmText \"Unlock Season?\"", s[0]);
        Assert.Contains("Purchase complete!", s[1]);
        Assert.Contains("\"Owned\"", Line(s[1], "Long Shadows [Button]"));
        Assert.Contains("SeasonTitle \"Long Shadows\"", s[2]);
        Assert.Contains("A Lantern Lost [Button]", s[2]);

        // On the second Run with the same runner, the pass button reads 0 and the season is still
        // owned.
        s = HostRunner.Screens(r.Run("screen", "click StoreButton", "click The Moss Lantern", "screen"));
        Assert.Contains("PassesButton [Button] \"0\"", s[0]);
        Assert.Contains("\"Owned\"", Line(s[1], "Long Shadows [Button]"));
    }

    [Fact]
    public void PlayAreaFollowsTheDeviceToLandscapeAndBack()
    {
        using var r = new HostRunner();
        // Rotating on the home screen only changes the device, so the screen stays portrait.
        // Inside the play area the layout follows to landscape and back, swapping the hint panel
        // variant.
        string[] s = HostRunner.Screens(r.Run(Steps("rotate landscape", "screen", OpenGreenDoor, "click HintButton", "screen",
            "rotate portrait", "screen")));
        Assert.StartsWith(" (portrait, device landscape)", s[0]);
        Assert.StartsWith(" (landscape)", s[1]);
        Assert.Contains("HintLandscape", s[1]);
        Assert.DoesNotContain("HintPortrait", s[1]);
        Assert.StartsWith(" (portrait)", s[2]);
        Assert.Contains("HintPortrait", s[2]);
        Assert.DoesNotContain("HintLandscape", s[2]);
    }
}
