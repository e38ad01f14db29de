/*
 * Plays short hit and miss sounds through a singleton that is created on first use, survives scene
 * loads and owns six AudioSources. PlayNote gets the instance from The, which builds the
 * GameObject and its sources the first time. PlayNoteInternal loads the clips on first use and
 * again after CurrentTune or CurrentNoise change, then picks a source and sets its pitch from the
 * note index plus an offset in semitones.
 */
using System;
using UnityEngine;
public class TunePlayer : MonoBehaviour
{
	private static TunePlayer instance;
	public const int NUM_NOTES = 3;
	public const int NUM_SOURCES = 6;
	private AudioClip hitNoise;
	private AudioClip missNoise;
	/// <summary>
	/// Names the hit clip under Sounds/; when null, the Bell clip is used.
	/// </summary>
	public string hitSoundName;
	private AudioSource[] audioSource = new AudioSource[NUM_SOURCES];
	private int currentTune;
	private int currentNoise;
	/// <summary>
	/// Setting either property raises this flag, so the clips are loaded again before the next
	/// note.
	/// </summary>
	private bool bNeedsLoad = true;
	/// <summary>
	/// When set, notes can overlap by using an idle source; otherwise source 0 is stopped and
	/// reused.
	/// </summary>
	public bool playOver;
	public int CurrentNoise
	{
		get
		{
			return this.currentNoise;
		}
		set
		{
			this.bNeedsLoad = true;
			this.currentNoise = value;
		}
	}
	public int CurrentTune
	{
		get
		{
			return this.currentTune;
		}
		set
		{
			this.bNeedsLoad = true;
			this.currentTune = value;
		}
	}
	public TunePlayer()
	{
		this.currentTune = 0;
	}
	public void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
	public static TunePlayer The()
	{
		if (TunePlayer.instance == null)
		{
			GameObject playerObject = new GameObject("TunePlayer");
			TunePlayer.instance = playerObject.AddComponent<TunePlayer>();
			for (int i = 0; i < NUM_SOURCES; i++)
			{
				TunePlayer.instance.audioSource[i] = playerObject.AddComponent<AudioSource>();
			}
		}
		if (TunePlayer.instance == null || TunePlayer.instance.audioSource == null)
		{
			Debug.LogError("MusicPlayer creation failed");
			return null;
		}
		return TunePlayer.instance;
	}
	/// <summary>
	/// Returns false if either clip fails to load; bNeedsLoad then stays set, so the next note
	/// tries again.
	/// </summary>
	private bool LoadSounds()
	{
		string path = "Sounds/Bell";
		if (this.hitSoundName != null)
		{
			path = "Sounds/" + this.hitSoundName;
		}
		this.hitNoise = (Resources.Load(path) as AudioClip);
		if (this.hitNoise == null)
		{
			Debug.LogError("Error loading music " + path);
			return false;
		}
		path = "Sounds/Miss_Santa";
		this.missNoise = (Resources.Load(path) as AudioClip);
		if (this.missNoise == null)
		{
			Debug.LogError("Error loading music " + path);
			return false;
		}
		return true;
	}
	private bool PlayNoteInternal(int idx, float vol, float pitchOffset)
	{
		if (game.SOUND_OFF)
		{
			return false;
		}
		if (this.bNeedsLoad)
		{
			if (!this.LoadSounds())
			{
				return false;
			}
			this.bNeedsLoad = false;
		}
		float pitch = game.ConvertNoteToPitch(idx);
		// pitchOffset is in semitones, at 1/12 octave each. The playback rate is 2^pitch, so a pitch
		// of 1 doubles it and -1 halves it.
		pitch += pitchOffset * (1f / 12f);
		if (this.audioSource[0] == null)
		{
			Debug.LogError("Audio source does not exist");
			return false;
		}
		AudioSource source = this.audioSource[0];
		if (this.playOver)
		{
			// Keeps the last idle source found. If all six are busy, source 0 remains the choice
			// and is stopped below.
			for (int i = 0; i < NUM_SOURCES; i++)
			{
				if (!this.audioSource[i].isPlaying)
				{
					source = this.audioSource[i];
				}
			}
		}
		if (source.isPlaying)
		{
			source.Stop();
		}
		// A note index below -100 plays the miss clip in place of the hit clip.
		if (idx < -100)
		{
			source.clip = this.missNoise;
		}
		else
		{
			source.clip = this.hitNoise;
		}
		source.loop = false;
		source.pitch = 1f * Mathf.Pow(2f, pitch);
		source.volume = vol;
		source.Play();
		return true;
	}
	public static void PlayNote(int idx, float vol, float pitchOffset)
	{
		TunePlayer.The().PlayNoteInternal(idx, vol, pitchOffset);
	}
}
