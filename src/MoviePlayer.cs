/*
 * Plays a full-screen handheld video, then loads nextScene. An empty videoPath loads the scene at
 * once, and with tapToSkip set, a primary mouse press loads it early.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MoviePlayer : MonoBehaviour
{
    public string videoPath;
	public string nextScene;
	public bool tapToSkip;
	
	private void Start ()
	{
		PlayVideo();
	}
	
	private void Update()
	{
		if ( tapToSkip && Input.GetMouseButtonDown(0) )
		{
			GoToNextScene();
		}

	}
	
	private void PlayVideo ()
	{
		if ( string.IsNullOrEmpty(videoPath) )
		{
			GoToNextScene();
		}
		else
		{
			StartCoroutine(PlayVideoCoroutine());
		}
	}
	
	private IEnumerator PlayVideoCoroutine ()
	{
		// Handheld.PlayFullScreenMovie pauses Unity during playback, so the waits below run after
		// the movie closes. They allow two frame ends and 0.3 s before the scene loads.
		Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.3f);
		GoToNextScene();
	}
	
	private void GoToNextScene()
	{
		SceneManager.LoadScene(nextScene);
	}
}
