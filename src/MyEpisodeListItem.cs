/*
 * An episode list entry. It exposes its title, image, episode number and progress text, plus the
 * resume, complete, lock and puzzle-grid overlays, so a list builder can fill them in. The base
 * class's OnClick event is offered as Button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyEpisodeListItem : PreventDoubleClickComponent
{
    [SerializeField]
    Text title;

    [SerializeField]
    Image image;

    [SerializeField]
    Text episodeNumberText;

    [SerializeField]
    GameObject resumeObject;

    [SerializeField]
    Text progressText;

    [SerializeField]
    GameObject completeObject;

    [SerializeField]
    GameObject lockObject;

    [SerializeField]
    GameObject puzzleGridObject;

    public bool busy = false;

    public Text EpisodeNumberText { get { return episodeNumberText; } }
    public UnityEvent Button { get { return OnClick; } }
    public Text Title { get { return title; } }
    public Image Image { get { return image; } }
    public GameObject ResumeObject { get { return resumeObject; } }
    public Text ProgressText { get { return progressText; } }
    public GameObject CompleteObject { get { return completeObject; } }
    public GameObject LockObject { get { return lockObject; } }
    public GameObject PuzzleGridObject { get { return puzzleGridObject; } }

    void OnDestroy()
    {
        // DestroyOverrideSprite runs on the entry's image as the entry is destroyed.
        Image.DestroyOverrideSprite();
    }
}
