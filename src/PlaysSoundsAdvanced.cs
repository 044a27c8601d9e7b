/*
 * Plays named or random clips from SoundManager, either on its own AudioSource or, when _shared is
 * set, on a source owned by PlaysSoundsShared that several players use at once. Pitch and volume
 * are fixed or random per play, and mute follows the SFX or music option. A music player remembers
 * whether it was playing when disabled so that it can resume. A hooked play stores the computed
 * playback length and a callback; the update loops add elapsed time until that length is reached,
 * then fire the callback once.
 */
using UnityEngine;
using System;

public class PlaysSoundsAdvanced : MonoBehaviour {
	
	/// <summary>
	/// Picks which Unity loop advances an active hook and which delta it adds, based on _hookFunc.
	/// Update adds deltaTime, smoothDeltaTime or RealTime.deltaTime, LateUpdate adds deltaTime, and
	/// FixedUpdate adds fixedDeltaTime.
	/// </summary>
	public enum HookTimeUpdateFunc
	{
		STANDARD,
		LATE,
		FIXED,
		REAL,
		SMOOTH
	}

	/// <summary>
	/// Alters how the audio clip is played for a specific effect
	/// </summary>
	public PlaysSounds.SoundType _soundType;
	
	/// <summary>
	/// Whether to use PlaysSoundsShared to play the sound
	/// </summary>
	public bool _shared = false;
	
	/// <summary>
	/// The audio source.
	/// </summary>
	public AudioSource _audioSource;
	
	/// <summary>
	/// Whether this sound player must create a new AudioSource
	/// </summary>
	public bool _createAudioSource = true;
	
	/*
	 * Main
	 */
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
	
	/*
	 * Internal
	 */
	private bool _enabled = true;
	/// <summary>
	/// Set only for music players when SetEnabled turns them off, and read when they are turned
	/// back on.
	/// </summary>
	private bool _wasPlayingWhenDisabled = false;
	private bool _hasInit = false;
	
	//Hook stuff
	private bool _isHooked = false;
	private bool _hookThroughDisabled = true;
	/// <summary>
	/// _hookTimer accumulates delta time until it reaches _hookMaxTime, the scaled playback length;
	/// both are zeroed when the hook releases.
	/// </summary>
	private float _hookTimer;
	private float _hookMaxTime;
	private HookTimeUpdateFunc _hookFunc;
	private Action _hookAction;
	
	#region Mono stuff
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="PlaysSoundsAdvanced"/> is playing.
	/// </summary>
	/// <value>
	/// <c>true</c> if is playing; otherwise, <c>false</c>.
	/// </value>
	public bool isPlaying
	{
		get
		{
			// Reports false rather than failing when no source exists yet, for example before Init
			// or before a first PlayShared.
			if(_audioSource == null)
			{
				return false;
			}
			
			return _audioSource.isPlaying;
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start()
	{
		// Shared players skip this step because their source comes from PlaysSoundsShared, which
		// syncs mute when it first assigns that source.
		Init();
		
		if(!_shared)
			SyncWithOptions();
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// Runs once. Shared players never create or destroy a source here, since TryAdd supplies
		// one when PlayShared is called.
		if(_hasInit)
			return;
		
		//Remove a pre-existing one ?
		if(_createAudioSource && _audioSource != null && !_shared)
			Destroy(_audioSource);
		
		//Create an audiosource ?
		if(_createAudioSource && !_shared)
		{
			_audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.playOnAwake = _soundType == PlaysSounds.SoundType.MUSIC;
		}
		
		_hasInit = true;
	}
	
	/// <summary>
	/// Stops the sound from playing
	/// </summary>
	public void StopSound()
	{
		if(_shared)
		{
			PlaysSoundsShared.Instance.Stop(this);
		}
		else if(_audioSource != null && _audioSource.clip != null)
		{
			_audioSource.Stop();
		}
	}
	
	/// <summary>
	/// Enables or disables the player from working
	/// </summary>
	/// <param name='e'>
	/// If set to <c>true</c> enabled.
	/// </param>
	public void SetEnabled(bool e)
	{
		// For music, going from enabled to disabled records whether the source was playing, and
		// going back to enabled resumes it only if it was. The source is enabled or disabled along
		// with the flag, and SFX players are simply switched.
		bool doResume = false;
		//Check that it wasn't paused
		if(_soundType == PlaysSounds.SoundType.MUSIC)
		{
			if(!e && _enabled)
			{
				_wasPlayingWhenDisabled = isPlaying;
			}
			else if(e && !_enabled)
			{
				if(_wasPlayingWhenDisabled)
					doResume = true;
			}
		}
		
		//Set it
		_enabled = e;
		if(_audioSource != null)
		{
			_audioSource.enabled = _enabled;
			
			//Was it playing when it was disabled ?
			if(_soundType == PlaysSounds.SoundType.MUSIC && e && doResume)
			{
				PlayAudioSource();
			}
		}
	}

    /// <summary>
    /// Every play path except PlayShared ends here, so a shared player cannot start the group's
    /// source directly and must use PlayShared.
    /// </summary>
    private void PlayAudioSource()
    {
        if (_shared)
        {
            Debug.LogError("Shared sounds can only be played with PlayShared()");
            return;
        }
        _audioSource.Play();
    }
	
	/// <summary>
	/// Called when the script instance is being enabled.
	/// </summary>
	private void OnEnable()
	{
		if(_audioSource != null)
			SyncWithOptions();
	}
	
	/// <summary>
	/// Syncs with options.
	/// </summary>
	public void SyncWithOptions()
	{
		bool soundMute = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
		bool musicMute = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);
		
		switch(_soundType)
		{
			case PlaysSounds.SoundType.SFX:
			case PlaysSounds.SoundType.LOOPING:
			{
				_audioSource.mute = soundMute;
			}break;
			
			case PlaysSounds.SoundType.MUSIC:
			{
				_audioSource.mute = musicMute;
			}break;
		}
	}
	
	public void LateUpdate()
	{
		//Check if the sound is hooked
		if(_isHooked && _hookFunc == HookTimeUpdateFunc.LATE)
			UpdateHook(Time.deltaTime);
	}
	
	public void Update()
	{
		//Check if the sound is hooked
		if(!_isHooked)
			return;
		
		// LATE and FIXED fall to the default case, so their hooks advance only in LateUpdate or
		// FixedUpdate and never twice per frame.
		switch(_hookFunc)
		{
			case HookTimeUpdateFunc.STANDARD:
			{
				UpdateHook(Time.deltaTime);
			}break;
			
			case HookTimeUpdateFunc.SMOOTH:
			{
				UpdateHook(Time.smoothDeltaTime);
			}break;
			
			case HookTimeUpdateFunc.REAL:
			{
				UpdateHook(RealTime.deltaTime);
			}break;
			
			default:
			{
				return;
			}
		}
	}
	
	public void FixedUpdate()
	{
		//Check if the sound is hooked
		if(_isHooked && _hookFunc == HookTimeUpdateFunc.FIXED)
			UpdateHook(Time.fixedDeltaTime);
	}
	#endregion
	
	/// <summary>
	/// Sets whether the soundis allowed to loop
	/// </summary>
	public void SetLoop(bool loop)
	{
		if(_audioSource == null)
		{
			return;
		}
		
		_audioSource.loop = loop;
	}
	
	/// <summary>
	/// Stops the looping sound, if it is looping
	/// </summary>
	public void EndLooping()
	{
		if(_audioSource == null)
		{
			return;
		}
		
		// Only the loop flag is cleared, so the current pass plays to its end.
		if(_audioSource.isPlaying && _audioSource.loop)
		{
			_audioSource.loop = false;
		}
	}
	
	
	
	/// <summary>
	/// Plays the clip without looping and uses the returned length as the hook time, scaled by
	/// timePercentage: a 3 s result with 0.5 releases after 1.5 s. If nothing was started, the
	/// length is 0 and whenDone runs at once. That happens when the player is disabled, the clip is
	/// missing, or a clip is playing and stopIfPlaying is false. A hook still running releases
	/// first: its callback runs before this play.
	/// </summary>
	public void PlayHookedSound(bool updateThroughDisable, HookTimeUpdateFunc whenUpdate, Action whenDone, string soundName, string soundCategory, bool stopIfPlaying, float timePercentage = 1f)
	{
		if(whenDone == null)
		{
			Debug.LogWarning("PlaysSoundsAdvanced => Warning: No point in hooking a sound if you don't want to know when the hook releases !");
		}
		
		StartHook(updateThroughDisable, whenUpdate, whenDone);
		
		PlaySound(soundName, soundCategory, stopIfPlaying, false, out _hookMaxTime);
		if(_hookMaxTime > 0f)
		{
			_isHooked = true;
			_hookMaxTime *= timePercentage;
		}
		//If the sound doesn't have a valid contrain, then dirrectly call the action
		else if(_hookAction != null)
		{
			_hookAction();
		}
	}
	
	/// <summary>
	/// Plays a sound, that is shared with all other soundplayers playing the same sound
	/// </summary>
	/// <param name="soundName">
	/// The desired sound's name
	/// </param>
	/// <param name="soundCategory">
	/// The desired sound's category
	/// </param>
	/// <param name="looping">
	/// If true, the sound will keep playing until StopSound is called, instead of 
	/// being manually restarted when it finishes
	/// </param>
	public void PlayShared(string soundName, string soundCategory, bool looping = false)
	{
		// Play assigns the group's source to _audioSource before these lines. Pitch, loop and
		// volume are therefore set on the shared source and apply to every player in the group.
		PlaysSoundsShared.Instance.Play(soundCategory, soundName, this);
		_audioSource.pitch = GetPitchToUse();
		_audioSource.loop = looping;
		_audioSource.volume = GetVolumeToUse();
	}
	
	/// <summary>
	/// Plays a sound with params and checks
	/// </summary>
	/// <param name='soundName'>
	/// What sound to play
	/// </param>
	/// <param name='soundCategory'>
	/// Sound category.
	/// </param>
	/// <param name='stopIfPlaying'>
	/// Stop If Playing.
	/// </param>
	/// <param name='looped'>
	/// Whether the sound should keep going until stopped, or restart once done
	/// </param>
	public void PlaySound(string soundName, string soundCategory, bool stopIfPlaying = true, bool looped = false)
	{
		float soundLength;
		PlaySound(soundName, soundCategory, stopIfPlaying, looped, out soundLength);
	}
	public void PlaySound(string soundName, string soundCategory, bool stopIfPlaying, bool looped, out float soundLength)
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
		
		//Does it loop ?
		if(_audioSource.isPlaying)
		{
			//Cancel it ?
			if(_audioSource.loop)
			{
				_audioSource.loop = false;
			}
			
			// A looping clip has its loop cleared even when it is left playing. With stopIfPlaying
			// false it finishes its current pass, and no new clip starts.
			if(stopIfPlaying)
			{
				_audioSource.Stop();
			}
			//Let it keep on playing
			else
			{
				return;
			}
		}
		
		//Get the sound
		_audioSource.clip = SoundManager.Instance.GetExact(soundCategory, soundName);
		string errorMessage = string.Format("Failed to find sound \"{0}\" in category \"{1}\"", soundName, soundCategory);	

		//Is it valid ?
		if(_audioSource.clip == default(AudioClip))
		{
			Debug.LogWarning(errorMessage);
		}
		else
		{
			//Set params
			float pitch = GetPitchToUse();
			// A 2 s clip at pitch 0.8 plays for 2 / 0.8 = 2.5 s.
			soundLength = _audioSource.clip.length / pitch;

			_audioSource.pitch = pitch;
			_audioSource.loop = looped;
			_audioSource.volume = GetVolumeToUse();
			_audioSource.enabled = true;
			
			//Play it
			PlayAudioSource();
		}
	}
	
	/// <summary>
	/// Starts a hooked play's hook: a hook still running is released first, so its callback is not
	/// lost, then the new callback and settings are stored and the hook timer starts from zero.
	/// </summary>
	private void StartHook(bool updateThroughDisable, HookTimeUpdateFunc whenUpdate, Action whenDone)
	{
		Action earlierAction = _isHooked ? _hookAction : null;
		_isHooked = false;
		if(earlierAction != null)
			earlierAction();
		
		_hookAction = whenDone;
		_hookThroughDisabled = updateThroughDisable;
		_hookFunc = whenUpdate;
		_hookTimer = 0f;
	}
	
	public void PlayHookedRandomSound(bool updateThroughDisable, HookTimeUpdateFunc whenUpdate, Action whenDone, string soundCategory, bool stopIfPlaying, float timePercentage = 1f)
	{
		if(whenDone == null)
		{
			Debug.LogWarning("PlaysSoundsAdvanced => Warning: No point in hooking a sound if you don't want to know when the hook releases !");
		}
		
		StartHook(updateThroughDisable, whenUpdate, whenDone);
		
		PlayRandomSound(soundCategory, stopIfPlaying, false, out _hookMaxTime);
		if(_hookMaxTime > 0f)
		{
			_isHooked = true;
			_hookMaxTime *= timePercentage;
		}
		//If the sound doesn't have a valid contrain, then dirrectly call the action
		else if(_hookAction != null)
		{
			_hookAction();
		}
	}
	
	/// <summary>
	/// Plays a random sound from specified category
	/// </summary>
	/// <param name='soundCategory'>
	/// Sound category.
	/// </param>
	/// <param name='stopIfPlaying'>
	/// Stop If Playing.
	/// </param>
	/// <param name='looped'>
	/// Whether the sound should keep going until stopped, or restart once done
	/// </param>
	public void PlayRandomSound(string soundCategory, bool stopIfPlaying = true, bool looped = false)
	{
		float soundLength;
		PlayRandomSound(soundCategory, stopIfPlaying, looped, out soundLength);
	}

	/// <summary>
	/// Differs from PlaySound in two ways: a source with loop set blocks a new clip even when it is
	/// not playing, and loop is left untouched when the current clip is kept. Clips that are not
	/// ready to play are treated as missing.
	/// </summary>
	public void PlayRandomSound(string soundCategory, bool stopIfPlaying, bool looped, out float soundLength)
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
		
		//The builtin looping is enough to disqualify playing another from the category
		if(_audioSource.isPlaying || _audioSource.loop)
		{
			if(stopIfPlaying)
			{
				//Cancel it
				_audioSource.loop = false;
				
				_audioSource.Stop();
			}
			//Let it keep on playing
			else
			{
				return;
			}
		}
		
		//Get the sound
		_audioSource.clip = SoundManager.Instance.GetRandomFromCategory(soundCategory);
		string errorMessage = string.Format("Failed to find random sound in category \"{0}\"", soundCategory);	
		
		//Is it valid ?
		if(_audioSource.clip == default(AudioClip) || !_audioSource.clip.isReadyToPlay)
		{
			Debug.LogWarning(errorMessage);
		}
		else
		{
			//Set params
			float pitch = GetPitchToUse();
			soundLength = _audioSource.clip.length / pitch;
			_audioSource.pitch = pitch;
			_audioSource.loop = looped;
			_audioSource.volume = GetVolumeToUse();
			_audioSource.enabled = true;
			
			//Play it
			PlayAudioSource();
		}
		
	}
	
	#region Pitch And Volume
	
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
	#endregion
	
	#region Hook
	/// <summary>
	/// While the player is disabled, the timer freezes unless a hook is active and
	/// _hookThroughDisabled is set. On release, the timer, the time limit and the hook flag are
	/// reset before the callback runs. The callback is cleared before it runs, so it fires only
	/// once and a hooked play it starts keeps its own callback.
	/// </summary>
	private void UpdateHook(float deltaTime)
	{
		//The sound is disabled - and we don't want it to go through disables
		if(!_enabled && (!_isHooked || !_hookThroughDisabled))
		{
			return;
		}
		
		//Add time
		_hookTimer += deltaTime;
		//Check if the sound is done
		if(_hookTimer >= _hookMaxTime)
		{
			//Reset
			_hookTimer = 0;
			_hookMaxTime = 0;
			_isHooked = false;
			
			//Only call if wanted
			if(_hookAction != null)
			{
				Action hookAction = _hookAction;
				_hookAction = null;
				hookAction();
			}
		}
	}
	#endregion
	
	#region Pause
	/// <summary>
	/// Bugfix for looping but otherwise paused sounds that destroy them when resuming. Use to
	/// manually toggle pause instead of disabling the component, which stops the sound
	/// </summary>
	public void Pause()
	{
		if(_audioSource != null && _audioSource.clip != null)
		{
			_audioSource.Pause();
		}
	}
	
	/// <summary>
	/// Bugfix for looping but otherwise paused sounds that destroy them when resuming. Use to
	/// manually toggle resume instead of enabling the component, which starts the sound from the start
	/// </summary>
	public void Play()
	{
		if(_audioSource != null && _audioSource.clip != null)
		{
			// This goes through PlayAudioSource, so a shared player only logs an error here.
			PlayAudioSource();
		}
	}
	#endregion
}
