using UnityEngine;

namespace CrosswordHost
{
    /// <summary>
    /// The first scene: MoviePlayer plays the intro movie (the Handheld stand-in only records it),
    /// then loads the main scene; a tap skips it.
    /// </summary>
    public static class SplashScene
    {
        public const string Name = "Splash";

        public static void Build()
        {
            var player = Kit.Add<MoviePlayer>("Splash", null, false);
            player.videoPath = "intro.mp4";
            player.nextScene = MainScene.Name;
            player.tapToSkip = true;
            player.gameObject.SetActive(true);
        }
    }
}
