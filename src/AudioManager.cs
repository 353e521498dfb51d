/*
 * Keeps the sound and music switches and volumes in PlayerPrefs, and drives two AudioSource
 * components on the same GameObject: the first plays sound effects and the second plays music
 * loops. Awake publishes the component as Instance. Start collects the sources in component order,
 * so the object needs at least two AudioSources, and every method that indexes audioSource needs
 * Start to have run. Changing IsMusic restarts or stops the menu loop, while effects are looked up
 * by clip name in clips.
 */
using UnityEngine;
/// <summary>
/// This is the AudioManager class that will control all the games audio gameplay
/// </summary>

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Stored as an int under isSound: 0 reads as off and any other value as on. The first read
    /// writes 1, so sound starts enabled.
    /// </summary>
    public bool IsSound
    {
        get
        {
            if (!PlayerPrefs.HasKey("isSound"))
            {
                PlayerPrefs.SetInt("isSound", 1);
            }

            if (PlayerPrefs.GetInt("isSound") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isSound", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isSound", 0);
            }
        }
    }

    /// <summary>
    /// Uses the same storage as IsSound under isMusic. The setter also calls StartMenuMusicLoop, so
    /// turning music on from any screen switches the music source to the menu loop, and turning it
    /// off stops whatever loop was playing.
    /// </summary>
    public bool IsMusic
    {
        get
        {
            if (!PlayerPrefs.HasKey("isMusic"))
            {
                PlayerPrefs.SetInt("isMusic", 1);
            }

            if (PlayerPrefs.GetInt("isMusic") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMusic", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMusic", 0);
            }

            StartMenuMusicLoop(value, 1f);
        }
    }
    /// <summary>
    /// Reads with a default of 1 that is written on first access. The setter also applies the value
    /// to the effects source.
    /// </summary>
    public float SoundVolume
    {
        get
        {
            if (!PlayerPrefs.HasKey("soundVolume"))
            {
                PlayerPrefs.SetFloat("soundVolume", 1f);
            }

            return PlayerPrefs.GetFloat("soundVolume");
        }
        set
        {
            PlayerPrefs.SetFloat("soundVolume", value);
            audioSource[0].volume = value;
        }
    }
    public float MusicVolume
    {
        get
        {
            if (!PlayerPrefs.HasKey("musicVolume"))
            {
                PlayerPrefs.SetFloat("musicVolume", 1f);
            }

            return PlayerPrefs.GetFloat("musicVolume");
        }
        set
        {
            PlayerPrefs.SetFloat("musicVolume", value);
            audioSource[1].volume = value;
        }
    }
    /// <summary>
    /// Unlike the other settings, a missing audio_volume key reads as 1 without being stored. Both
    /// loop starters and both clip players take their volume from here and ignore the volume
    /// argument they receive.
    /// </summary>
    public float AudioVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("audio_volume", 1);
        }
        set
        {
            PlayerPrefs.SetFloat("audio_volume", value);
        }
	}

    private static AudioManager audioManager;
    public static AudioManager Instance
    {
        get
        {
            return audioManager;
        }
    }

    private AudioSource[] audioSource;
    public AudioClip inGameLoop;
    public AudioClip menuLoop;
    public AudioClip[] clips; //All SFX
    
    void Awake()
    {
        audioManager = this;
    }

    // Use this for initialization
    void Start()
    {
        this.audioSource = GetComponents<AudioSource>();

        StartMenuMusicLoop (IsMusic, 1f);
    }

    /// <summary>
    /// Puts the menu loop on the music source with AudioVolume as its volume. With isMusic false it
    /// stops the source and clears its clip instead. StartInGameLoop does the same with inGameLoop.
    /// </summary>
    public void StartMenuMusicLoop(bool isMusic, float vol = 1)
    {
        vol = AudioVolume;
        this.audioSource[1].volume = vol;

        if (isMusic)
        {
            this.audioSource[1].loop = true;
            this.audioSource[1].clip = this.menuLoop;
            this.audioSource[1].Play();
        }
        else
        {
            this.audioSource[1].Stop();
            this.audioSource[1].clip = null;
        }

    }
    public void StartInGameLoop(bool isMusic, float vol = 1)
	{        
		vol = AudioVolume;
		this.audioSource[1].volume = vol;

        if (isMusic)
		{
		    this.audioSource[1].loop = true;
            this.audioSource[1].clip = this.inGameLoop;
            this.audioSource[1].Play();
        }
		else
		{
		    this.audioSource[1].Stop();
            this.audioSource[1].clip = null;
        }
    }

    /// <summary>
    /// Pause and UnPause act on the music source whatever clip it holds, so they apply to the menu
    /// loop as well.
    /// </summary>
    public void PauseInGameMusicLoop()
    {
        this.audioSource[1].Pause();
    }

    public void UnpauseInGameMusicLoop()
    {
        this.audioSource[1].UnPause();
    }

    public void StopAudio()
    {
        this.audioSource[0].Stop();
        this.audioSource[0].clip = null;
	}

    /// <summary>
    /// Plays the first clip in clips whose name equals audioClipName as a one-shot on the effects
    /// source, scaled by AudioVolume. If no clip matches, or IsSound is off, nothing plays. The
    /// loop flag on the shared source is cleared either way.
    /// </summary>
    public void PlayAudioClip(string audioClipName, float volume = 1f) //Single audio clips
    {     
        volume = AudioVolume;
        this.audioSource[0].loop = false;
        if (IsSound)
        {
            for (int i = 0; i < this.clips.Length; i++)
            {
                if (this.clips[i].name == audioClipName)
                {
                   this.audioSource[0].PlayOneShot(this.clips[i], volume);
                   break;
               }
           }
       }
   }

   /// <summary>
   /// Unlike PlayAudioClip, this replaces the effects source's clip and volume before Play, so it
   /// restarts that source with the new clip. StopAudio ends the loop.
   /// </summary>
   public void PlayAudioClipInLoop(string audioClipName, float volume = 1f) //Single audio clips
   {    
      volume = AudioVolume;
      this.audioSource[0].loop = true;
      
      if (IsSound)
      {
        for (int i = 0; i < this.clips.Length; i++)
        {
            if (this.clips[i].name == audioClipName)
            {
               this.audioSource[0].clip = this.clips[i];
               this.audioSource[0].volume = volume;
               this.audioSource[0].Play();
               break;
           }
       }
   }
}
}
