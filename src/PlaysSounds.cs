/*
 * Plays clips from SoundManager on one AudioSource: a fixed named clip, a random clip from a
 * category, or a name supplied per call, with fixed or random pitch and volume. Init creates the
 * source, and Start then applies the SFX or music mute option from PlayerPrefs and plays if asked
 * to. Every play path returns early while the player is disabled or has no source, and reports
 * through an out parameter how long the playback takes.
 */
using UnityEngine;
using System;

public class PlaysSounds : MonoBehaviour {
	
	/// <summary>
	/// Alters how the audio clip is played for a specific effect
	/// </summary>
	public enum SoundType
	{
		//Acts like a regular sound effect
		SFX,
		
		//Used for music - muted by the music option
		MUSIC,
		LOOPING
	}
	
	/*
	 * Main
	 */
	public AudioSource _audioSource;
	/// <summary>
	/// When true, Init destroys any source assigned in the inspector and adds a fresh one to this
	/// GameObject.
	/// </summary>
	public bool _createAudioSource = true;
	
	public string _soundCategory = string.Empty;
	public bool _fetchRandomSoundFromCat = true;
	/// <summary>
	/// Used only when random fetching is off. If it is also empty, Init sets
	/// _mustSupplyNameEachPlay, and the parameterless PlaySound falls back to a random clip from
	/// the category.
	/// </summary>
	public string _fixedAudioName = string.Empty;
	
	/// <summary>
	/// While true, the parameterless PlaySound neither restarts nor replaces a clip that is already
	/// playing.
	/// </summary>
	public bool _soundIsLooping = false;
	public bool _playOnStart = false;
	
	public float _usePitch = 1f;
	public float _useVolume = 1f;
	
	/*
	 * Random stuff
	 */
	public bool _useRandomPitch = false;
	public bool _useRandomVolume = false;
	public float _volumeRandomRangeMin = 0.1f;
	public float _volumeRandomRangeMax = 1f;
	public float _pitchRandomRangeMin = 0.85f;
	public float _pitchRandomRangeMax = 1.15f;
	public SoundType _soundType = SoundType.SFX;
	
	/*
	 * Internal
	 */
	protected bool _enabled = true;
	private bool _mustSupplyNameEachPlay = false;
	protected bool _hasInit = false;
	
	public virtual void Start()
	{
		// Init must run before SyncWithOptions, which writes to the AudioSource without a null
		// check.
		Init();
		SyncWithOptions();
		if(_enabled && _playOnStart)
			PlaySound();
	}
	
	public virtual void Init()
	{
		// Guarded so that a caller that ran Init early, as AmbientSoundPlayer does, keeps its
		// configured source when Start calls Init again.
		if(_hasInit)
			return;
		
		if(!_fetchRandomSoundFromCat && string.IsNullOrEmpty(_fixedAudioName))
			_mustSupplyNameEachPlay = true;
		
		//Remove a pre-existing one
		if(_createAudioSource)
		{
			if(_audioSource != null)
				GameObject.Destroy(_audioSource);
		}
		
		//Create an audiosource ?
		if(_createAudioSource)
		{
			_audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.playOnAwake = _soundType == SoundType.MUSIC;
		}
		
		_hasInit = true;
	}
	
	/// <summary>
	/// Stops the sound from playing
	/// </summary>
	public void StopSound()
	{
		if(_audioSource != null && _audioSource.clip != null)
		{
			_audioSource.Stop();
		}
	}
	
	/// <summary>
	/// Stops the sound and keeps it from looping
	/// </summary>
	public void StopLooping()
	{
		StopSound();
		
		_soundIsLooping = false;
	}
	
	/// <summary>
	/// Enables or disables the player from working
	/// </summary>
	/// <param name='enabled'>
	/// If set to <c>true</c> enabled.
	/// </param>
	public void SetEnabled(bool enabled)
	{
		// The flag gates every PlaySound overload, and the source's enabled state is set to match.
		_audioSource.enabled = _enabled = enabled;
	}
	
	/// <summary>
	/// Syncs with options.
	/// </summary>
	private void SyncWithOptions()
	{
		// Both options default to false, so sounds play unmuted until an option is saved.
		bool soundMute = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
		bool musicMute = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);
		
		switch(_soundType)
		{
			case SoundType.SFX:
			case SoundType.LOOPING:
			{
				_audioSource.mute = soundMute;
			}break;
			
			case SoundType.MUSIC:
			{
				_audioSource.mute = musicMute;
			}break;
		}
	}
	
	/// <summary>
	/// Plays the category with fixed name set
	/// </summary>
	public void PlaySound()
	{
		float soundLength;
		PlaySound(out soundLength);
	}
	
	public void PlaySound(out float soundLength)
	{
		soundLength = 0f;
		
		if(!_enabled)
		{
			return;
		}
		
		if(_audioSource == null)
		{
			Debug.LogWarning("Couldn't play sound " + _soundCategory + " because no audio source was found");
			return;
		}
		
		//Does this sound loop and is already playing ?
		if(_audioSource.isPlaying && _soundIsLooping)
		{
			return;
		}
		
		string errorMessage = string.Empty;
		//Get a random one ?
		if(_fetchRandomSoundFromCat || _mustSupplyNameEachPlay)
		{
			_audioSource.clip = SoundManager.Instance.GetRandomFromCategory(_soundCategory);
			errorMessage = string.Format("Failed to play random sound from category \"{0}\"", _soundCategory);
		}
		else
		{
			//Make sure we only get the sound once, if it is fixed
			if(_audioSource.clip == default(AudioClip))
			{
				// This runs only while the source has no clip, so changing _fixedAudioName after
				// the first play has no effect. After a forced-name play the source still holds
				// that clip, so this path replays it.
				_audioSource.clip = SoundManager.Instance.GetExact(_soundCategory, _fixedAudioName);	
				errorMessage = string.Format("Failed to find sound \"{0}\" in category \"{1}\"", _fixedAudioName, _soundCategory);
			}
		}
		
		if(_audioSource.clip == default(AudioClip))
		{
			Debug.LogWarning(errorMessage);
		}
		else
		{
			float pitch = GetPitchToUse();
			// A 2 s clip at pitch 1 plays for 2 s; at pitch 1.25 it plays for 2 / 1.25 = 1.6 s.
			soundLength = _audioSource.clip.length / pitch;

			_audioSource.pitch = pitch;
			_audioSource.volume = GetVolumeToUse();
			_audioSource.enabled = true;
			_audioSource.loop = _soundIsLooping;
			_audioSource.Play();
		}
	}
	
	/// <summary>
	/// Plays the category with a variable name
	/// </summary>
	/// <param name='forcedSoundName'>
	/// Forced sound name.
	/// </param>
	public void PlaySound(string forcedSoundName)
	{
		float soundLength;
		PlaySound(forcedSoundName, out soundLength);
	}
	
	/// <summary>
	/// Unlike the parameterless version, anything already playing or flagged as looping is stopped,
	/// and _soundIsLooping is cleared for good. The source's loop setting is left as it was.
	/// </summary>
	public void PlaySound(string forcedSoundName, out float soundLength)
	{
		soundLength = 0f;
		
		if(!_enabled)
		{
			return;
		}
		
		if(_audioSource == null)
		{
			return;
		}
		
		//Make sure the sound is not doing anything
		if(_audioSource.isPlaying || _soundIsLooping)
		{
			StopLooping();
		}
		
		//Attempt to fetch it
		_audioSource.clip = SoundManager.Instance.GetExact(_soundCategory, forcedSoundName);
		string errorMessage = string.Format("Failed to find sound \"{0}\" in category \"{1}\"", forcedSoundName, _soundCategory);

		soundLength = 0f;
		
		//Did we get it ?
		if(_audioSource.clip == default(AudioClip))
		{
			Debug.LogWarning(errorMessage);
		}
		else
		{
			float pitch = GetPitchToUse();
			soundLength = _audioSource.clip.length / pitch;

			_audioSource.pitch = pitch;
			_audioSource.volume = GetVolumeToUse();
			_audioSource.enabled = true;
			_audioSource.Play();
		}
	}
	
	/// <summary>
	/// Plays a sound by providing both the category and name
	/// </summary>
	/// <param name='forcedSoundName'>
	/// Forced sound name.
	/// </param>
	/// <param name='forceCategory'>
	/// Force category.
	/// </param>
	public void PlaySound(string forcedSoundName, string forceCategory)
	{
		float soundLength;
		PlaySound(forcedSoundName, forceCategory, out soundLength);
	}
	
	/// <summary>
	/// The category applies to this call only; _soundCategory is not changed.
	/// </summary>
	public void PlaySound(string forcedSoundName, string forceCategory, out float soundLength)
	{
		soundLength = 0f;
		
		if(!_enabled)
		{
			return;
		}
		
		if(_audioSource == null)
		{
			return;
		}
		
		//Make sure the sound is not doing anything
		if(_audioSource.isPlaying || _soundIsLooping)
		{
			StopLooping();
		}
		
		//Attempt to fetch it
		_audioSource.clip = SoundManager.Instance.GetExact(forceCategory, forcedSoundName);
		string errorMessage = string.Format("Failed to find sound \"{0}\" in category \"{1}\"", forcedSoundName, forceCategory);
		//Did we get it ?
		if(_audioSource.clip == default(AudioClip))
		{
			Debug.LogWarning(errorMessage);
		}
		else
		{
			//Set the params
			float pitch = GetPitchToUse();
			soundLength = _audioSource.clip.length / pitch;

			_audioSource.pitch = pitch;
			_audioSource.volume = GetVolumeToUse();
			_audioSource.enabled = true;
			_audioSource.Play();
		}
	}
	
	/// <summary>
	/// Stops the looping sound, if it is looping
	/// </summary>
	public void EndLooping()
	{
		// Only the source's loop flag is cleared, so the current pass finishes. _soundIsLooping
		// stays set, and the next parameterless PlaySound loops again.
		if(_audioSource == null)
		{
			return;
		}
		
		if(_audioSource.isPlaying && _audioSource.loop)
		{
			_audioSource.loop = false;
		}
	}
	
	/// <summary>
	/// Picks either the normal volume or a random one
	/// </summary>
	/// <returns>
	/// The volume to use.
	/// </returns>
	protected float GetVolumeToUse()
	{
		if(_useRandomVolume)
		{
			// Float Random.Range includes both ends, so with the defaults the volume lies between
			// 0.1 and 1.
			return UnityEngine.Random.Range(_volumeRandomRangeMin, _volumeRandomRangeMax);
		}
		else
		{
			return _useVolume;
		}
	}
	
	/// <summary>
	/// Picks either the normal pitch or a random one
	/// </summary>
	/// <returns>
	/// The pitch to use.
	/// </returns>
	protected float GetPitchToUse()
	{
		if(_useRandomPitch)
		{
			return UnityEngine.Random.Range(_pitchRandomRangeMin, _pitchRandomRangeMax);
		}
		else
		{
			return _usePitch;
		}
	}
	
	private void OnEnable()
	{
		// OnEnable runs before Start, when Init may not yet have created the source, hence the
		// null check.
		if(_audioSource != null)
			SyncWithOptions();
	}
}
