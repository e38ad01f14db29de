using UnityEngine;

public class SoundManager : MonoBehaviour {
	public const int PART_WELCOME = 0;
	public const int PART_SHOP = 1;
	public const int PART_INTRO = 2;
	public const int PART_JUMP_INTRO = 3;
	public const int NUM_PARTS = 4;

	public const int SFX_SMALLCOLLECT = 0;
	public const int SFX_MEDCOLLECT = 1;
	public const int SFX_LARGECOLLECT = 2;
	public const int SFX_POSITIVE0= 3;
	public const int SFX_POSITIVE1= 4;
	public const int SFX_POSITIVE2= 5;
	public const int NUM_SFX = 6;
	
	// single static instance of self
	public static SoundManager instance = null;
	private const int NUM_SFX_CHANNELS = 6;
	
	private string[] backgroundNames; // name of sound backgrounds
	public string[] BackgroundNames {
		get { return backgroundNames; }
		set { backgroundNames = value; }
	}
	
	private AudioSource[] playingSfx =  new AudioSource[NUM_SFX_CHANNELS]; // used to play the sounds
	private AudioSource playingBackground; // used to play background music
	public AudioSource PlayingBackground
	{
		get { return playingBackground; }
	}
	private AudioSource playingVoice; // playing the voice protraits
	public AudioSource playingNoise = null; // playing the engine sound effect
	public static AudioSource PlayingNoise
	{
		get { return instance.playingNoise; }
	}
	
	private bool backGroundPlaying = false; // if a background is playing
	public int playingBackIdx = 0; // the currently playing background index
	private int requestedBackIdx = 0; // the requested background
	private float currFadetime = -1f, totalFadeTime = -1f; // specifies background fades
	private float requestedVolume = 0.6f; // requested volume for the background
	private float playingVolume = 0.6f; // playing volume for the background (smooth transition)
	private float changeVolume = -1f; // already changing volume
	private float fadeSpeed = 0.2f; // speed that the volume changes
	
	private AudioClip[] voiceParts = new AudioClip[NUM_PARTS]; // each introduction coment
	private int[] numVoices = new int[NUM_PARTS]; // number of comments for each part
	private float voiceCountdown = -1f; // countdown to the next voice coment
	private float suddenVoiceCountdown = -1f; // countdown to the next voice coment when something sudden happens
	
	private AudioClip[] sfxs = new AudioClip[NUM_SFX]; // loaded sound effects clips
	
	private int forceIdx = 0; // index of a sound to be forced to play
	
	/// <summary>
	/// load the audio clips that we have control over to replay
	/// </summary>
	public void LoadVoiceClips()
	{
		voiceParts[PART_WELCOME] = Resources.Load("Sounds/Welcome") as AudioClip;
		voiceParts[PART_SHOP] =Resources.Load("Sounds/ShopVoice") as AudioClip;
		voiceParts[PART_INTRO] = Resources.Load("Sounds/TrainingHelp") as AudioClip;
		voiceParts[PART_JUMP_INTRO] = Resources.Load("Sounds/JumpHelp") as AudioClip;
	}
	
	private void LoadSoundEffects() {
		sfxs[SFX_SMALLCOLLECT] = Resources.Load("Sounds/SmallCollect") as AudioClip;
		sfxs[SFX_MEDCOLLECT] = Resources.Load("Sounds/Collect") as AudioClip;
		sfxs[SFX_LARGECOLLECT] = Resources.Load("Sounds/Collect") as AudioClip;
		sfxs[SFX_POSITIVE0] = Resources.Load("Sounds/Effects/positive0") as AudioClip;
		sfxs[SFX_POSITIVE1] = Resources.Load("Sounds/Effects/positive1") as AudioClip;
		sfxs[SFX_POSITIVE2] = Resources.Load("Sounds/Effects/positive2") as AudioClip;
	}
	
	/// <summary>
	/// Plays the SF.
	/// </summary>
	/// <param name="effect">
	/// index of the effect
	/// </param>
	/// <param name="volume">
	/// volume to play it at
	/// </param>
	/// <param name="forceStart"> (optional)
	/// force it to start, even if there isnt a free channel
	/// </param>
	/// <param name="pitchTones">
	/// what pitch to shift the sound by
	/// </param>
	public void PlaySFX(int effect, float volume, bool forceStart = false, int pitchTones = 0) {
		if (game.SOUND_OFF) { return; } // no need for sound
		
		// Pitch shifts by semitones: pitch = 2^(pitchTones/12). For example, 12 gives 2.0 (an
		// octave up), -12 gives 0.5, and 0 leaves the pitch at 1.
		const float halfToneChange = 1f/12f;
		float toneChange = halfToneChange * pitchTones;
		// check all sfx sources to play if one is already not playing
		AudioSource sourceToPlay = playingSfx[0]; 
		for (int srcIdx = 0; srcIdx < NUM_SFX_CHANNELS; srcIdx++) {
			if (!playingSfx[srcIdx].isPlaying) {
				sourceToPlay = playingSfx[srcIdx];
			}
		}
		
		if (sourceToPlay.isPlaying) { // they are all playing
			if (forceStart) { // if we are force starting a noise
				// Forced starts cycle round-robin through channels 0 to 5, whatever each one is
				// playing.
				sourceToPlay = playingSfx[forceIdx++];
				if (forceIdx >= NUM_SFX_CHANNELS) { forceIdx = 0; } // wrap around
				// A looping channel is never interrupted, so the forced sound is dropped, but
				// forceIdx has already advanced.
				if (sourceToPlay.loop) { return; } // bad design, dont stop a looping sound
				sourceToPlay.Stop(); // not so bad, sound should have ended by now really
			} else { // just leave it
				return;
			}
		}
		
		sourceToPlay.clip = sfxs[effect];
		sourceToPlay.loop = false;
		sourceToPlay.pitch = 1f * Mathf.Pow(2f, toneChange);
		sourceToPlay.Play();
		// Volume is set after Play(), so the first instant of the clip may use the channel's
		// previous volume.
		sourceToPlay.volume = volume;
	}
	
	/// <summary>
	/// Changes the volume of the currently playing background sound over a certain fade time.
	/// </summary>
	/// <param name="vol">
	/// new volume to use
	/// </param>
	/// <param name="spd">
	/// speed that the volume changes at
	/// </param>
	public void ChangeVolume(float vol, float spd) {
		float noisyVol = 1f;
		vol = vol * noisyVol;
		
		fadeSpeed = spd;
		
		// A changeVolume of -1 means no change is pending. CheckBackgroundFade moves toward the
		// target at fadeSpeed volume units per second.
		if (playingVolume != vol) {
			changeVolume = vol;
		}
	}
	
	/// <summary>
	/// Objects change the background music to play
	/// </summary>
	/// <param name="idx">
	/// The new background up for playing
	/// </param>
	/// <param name="fadetime">
	/// How long the fade to the new volume should take
	/// </param>
	public void PlayBackground(int idx, float fadetime, float vol, bool loop = true) {
		float noisyVol = 1f;
		vol = vol * noisyVol;
		
		if (game.SOUND_OFF || game.MUSIC_OFF) { return; } // shouldnt need to play again
		
		// While music plays, a different index is only recorded here. CheckBackgroundFade fades
		// the current track out and then calls ForcePlay for the new one.
		if (playingBackground.isPlaying) {
			if (idx == playingBackIdx) { // if the idx is still playing
				// adjust volume
				if (playingVolume != vol) {
					changeVolume = vol;
				}
				
				// A request for the track already playing cancels any pending switch and keeps it
				// playing.
				totalFadeTime = -1f; // cancel any fading
				requestedBackIdx = playingBackIdx;
			} else {
				totalFadeTime = fadetime; currFadetime = fadetime; // record stuff
				requestedVolume = vol;
				requestedBackIdx = idx;
			}
			return;
		} else {
			ForcePlay(idx, fadetime, vol, loop);
		}
		
	}
	
	/// <summary>
	/// </summary>
	/// <param name="idx">
	/// Index of the introductory part
	/// </param>
	public void PlayIntro(int idx) {
	}
	
	/// <summary>
	/// Always start the cued sound, used by intro to force it to play the sound initially
	/// </summary>
	/// <param name="idx">
	/// </param>
	private bool ForcePlay(int idx, float fadetime, float vol, bool loop) {
		if (playingBackground == null) {
			Debug.LogError ("Audio source does not exist");
			return false;
		}
		
		// Replaces whatever is on the background source. The requested index must be in range of
		// backgroundNames.
		if (playingBackground.isPlaying) { // stop previous background sound
			playingBackground.Stop();
		}
		
		string sndName = backgroundNames[idx]; // load the background sound
		AudioClip clip = Resources.Load(sndName) as AudioClip;
		
		if (clip == null) {
			Debug.LogError("Error loading music " + sndName);
			requestedBackIdx = playingBackIdx; // drop the request, so it is not retried every frame
			return false;
		}
		
		playingBackground.clip = clip;
		playingBackground.loop = loop;
		playingBackground.Play();
		requestedBackIdx = idx; // record new settings
		playingBackIdx = idx;
		playingVolume = vol;
		totalFadeTime = fadetime;
		currFadetime = fadetime;
		// With a positive fade time the track starts silent, and the totalFadeTime branch of
		// CheckBackgroundFade fades it in.
		if (fadetime > 0) { // check for instant change
			playingBackground.volume = 0;
		} else {
			playingBackground.volume = vol;
		}
		
		return true;
	}
	
	/// <summary>
	/// Plays a voice clip.
	/// </summary>
	/// <param name="part">
	/// part to congratulate on the action
	/// </param>
	public void PlayVoice(int part) {
		// Starting a new voice line always cuts off the previous one.
		if (game.COMENTRY_OFF) return;
		
		if (playingVoice.isPlaying) { // stop previous background sound
			playingVoice.Stop();
		}
		
		playingVoice.clip = voiceParts[part];
		playingVoice.loop = false;
		playingVoice.volume = 2;
		playingVoice.Play();
	}
	
	/// <summary>
	/// Checks background sound fader, to fade in new sound, and fade out if applicable
	/// </summary>
	/// <param name="elapsed">
	/// elapsed time since last fram
	/// </param>
	public void CheckBackgroundFade(float elapsed) {
		// With sound off, fades and volume changes freeze where they are.
		if (game.SOUND_OFF) { return; }
		
		
		// Fade-out before a switch: volume = playingVolume * curr / total. For example, 0.6 * 0.25
		// / 1 gives 0.15. After that, index 1 fades in over 2 s and any other index over 0.5 s.
		if (requestedBackIdx != playingBackIdx) {
			currFadetime -= elapsed;
			if (currFadetime < 0f) {
				float newFadeTime = 0f;
				if (requestedBackIdx == 1) newFadeTime = 2f; // credits fading at start, longer
				else newFadeTime = 0.5f; // shorter normal fade time
				
				ForcePlay(requestedBackIdx, newFadeTime, requestedVolume, true);
			} else {
				playingBackground.volume = playingVolume * currFadetime / totalFadeTime;
			}
		} else if (totalFadeTime > 0) { // if we have reset to the previously playing music
			currFadetime -= elapsed;
			if (currFadetime < 0f) {
				playingBackground.volume = playingVolume; // will revert to original volume
				changeVolume = -1f; // cancel any change volume to perform
				totalFadeTime = -1f; // stop it!
			} else {
				playingBackground.volume = playingVolume * (totalFadeTime - currFadetime) / totalFadeTime;
			}
		} else if (changeVolume >= 0) { // change the volume, fading speed sensitive
			// The change is capped per frame. For example, fadeSpeed 0.5 at 0.02 s per frame moves
			// the volume by at most 0.01.
			float distToGo = changeVolume - playingVolume;
			float maxDist = fadeSpeed * elapsed;
			if (distToGo < maxDist && distToGo > -maxDist) { // small change in one frame
				playingVolume = changeVolume;
				changeVolume = -1f;
			} else {
				if (distToGo < 0) distToGo = -maxDist;
				else distToGo = maxDist;
				playingVolume += distToGo;
			}
			playingBackground.volume = playingVolume;
		}
	}
	
	/// <summary>
	/// Stops the background music
	/// </summary>
	public void ClearBackGround() {
		if (playingBackground.isPlaying) {
			playingBackground.Stop();
		}
	}
	
	/// <summary>
	/// Clears the timers, when the menu switches etc.
	/// </summary>
	public void ClearTimers() {
		voiceCountdown = -1f; // stop counting down to commento
		suddenVoiceCountdown = -1f; // stop countdown to spontaneous commento
	}
	
	/// <summary>
	/// standard elapsed time update
	/// </summary>
	/// <param name="elapsed">
	/// The time that has passed since last update
	/// </param>
	public void UpdateSoundManager(float elapsed) {
		CheckBackgroundFade(elapsed);
	}
	
	/// <summary>
	/// Lazy singleton. The first call builds one GameObject holding a background, a voice, a noise
	/// and six effect sources, and later calls reuse it.
	/// </summary>
	public static SoundManager The() {
		if (instance == null) { // soundmanager doest exist, create it
			GameObject managerObj = new GameObject("SoundManager"); // just to have a name
			instance = managerObj.AddComponent<SoundManager>(); // create sound manager
			instance.playingBackground = managerObj.AddComponent<AudioSource>();
			instance.playingVoice = managerObj.AddComponent<AudioSource>();
			instance.playingNoise = managerObj.AddComponent<AudioSource>();
			for (int i = 0; i < NUM_SFX_CHANNELS; i++) {
				instance.playingSfx[i] = managerObj.AddComponent<AudioSource>();
			}
			
			instance.LoadVoiceClips(); // load audio clips that need semi-continuous play
			instance.LoadSoundEffects();
		}
		
		if (instance == null || instance.playingBackground == null) { // something failed!
			Debug.LogError("SoundManager creation failed");
			return null;
		}
		
		return instance;
	}
}
