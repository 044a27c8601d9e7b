/*
 * Starts the title music after a short delay and raises its volume up to a cap, then lowers it
 * once FadeOutMusic is called. Two interface sounds are registered with the sound manager at the
 * moment the music starts.
 */
using UnityEngine;

public class TitleScreen : PlaysSoundsAdvanced
{
	public float _startFadeVolume = 0.2f;
	public float _maxVolume = 0.45f;
	public float _playDelay = 0.5f;
	public GameObject[] _activateOnAwake;

	private bool _fadingOut;
    
	void Awake()
	{
		foreach( GameObject go in _activateOnAwake )
			go.active = true;
    }
	
	public override void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// This runs whenever the source is silent after the delay. If the track stops, it restarts
		// at _startFadeVolume and the sounds are registered again.
		if( !_audioSource.isPlaying && Time.timeSinceLevelLoad > _playDelay)
	    {
			_audioSource.volume = _startFadeVolume;
	        Play();
			SoundManager.Instance.RegisterSound("gui_success_grade", "gui_success_grade", Resources.Load("Audio/Sucess/grade") as AudioClip );
			SoundManager.Instance.RegisterSound("Start", "Start", Resources.Load("Audio/GUI/Start") as AudioClip );
	    }

		if( !_fadingOut )
		{
			if( _audioSource.volume < _maxVolume )
			{
				// Volume rises 0.7 per second, so going from 0.2 to 0.45 takes about 0.36 seconds.
				_audioSource.volume = Mathf.Min( _audioSource.volume + (RealTime.deltaTime * 0.7f), _maxVolume );
			}
		}
		else
		{
			// Volume falls 0.25 per second with no lower clamp here.
			_audioSource.volume -= RealTime.deltaTime * 0.25f;
		}
	}
	
	public void FadeOutMusic()
	{
		_fadingOut = true;
	}

}
