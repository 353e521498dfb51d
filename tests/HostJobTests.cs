using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>One test per job of shared/jobs.md, through the host process and its typed commands.</summary>
public class HostJobTests
{
    static int PlayerCount(HostRunner runner)
    {
        using var state = JsonDocument.Parse(File.ReadAllText(Path.Combine(runner.ServerStateDir, "players.json")));
        int count = 0;
        foreach (JsonProperty player in state.RootElement.GetProperty("players").EnumerateObject())
        {
            count++;
        }
        return count;
    }

    [Fact]
    public void Job1_StartPlaysTheSplashThenShowsHomeWithTodaysPuzzles()
    {
        using var runner = new HostRunner();
        string screen = runner.Run("screen");

        Assert.Contains("movie intro.mp4", screen);
        int sample = screen.IndexOf("The Green Door");
        int today1 = screen.IndexOf("A Lantern Lost");
        int today2 = screen.IndexOf("Salt on the Step");
        Assert.True(sample >= 0 && sample < today1 && today1 < today2, screen);
        Assert.Equal(1, PlayerCount(runner));

        string again = runner.Run("screen");
        Assert.Contains("Salt on the Step", again);
        Assert.Equal(1, PlayerCount(runner));
    }
}
