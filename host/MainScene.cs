using UnityEngine;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// The main scene, built in code: the managers, then the canvas with every panel. Both roots are
    /// built inactive and wired first, so each script's Awake sees its fields filled, as in a loaded scene.
    /// </summary>
    public static class MainScene
    {
        public const string Name = "Main";

        public static void Build()
        {
            var scene = new SceneParts();
            scene.Managers = Kit.Obj("Managers", null, false).transform;
            scene.Canvas = Kit.Obj("Canvas", null, false).transform;
            scene.Canvas.gameObject.AddComponent<Canvas>();
            scene.Canvas.gameObject.AddComponent<CanvasScaler>();
            scene.UI = scene.Canvas.gameObject.AddComponent<UIManagerScript>();
            ManagersSection.Build(scene);
            HomeSection.Build(scene);
            PlaySection.Build(scene);
            scene.Managers.gameObject.SetActive(true);
            scene.Canvas.gameObject.SetActive(true);
        }
    }

    /// <summary>What the scene's sections share while they build.</summary>
    public sealed class SceneParts
    {
        public Transform Managers;
        public Transform Canvas;
        public UIManagerScript UI;
        public Transform Screens; // HomeSection: first child of Canvas, holds the full-screen panels (popups come after it)
        public Transform Popups; // HomeSection: after the home menus, before rating/alerts/banner; PlaySection's popups go here
    }
}
