/*
 * Keeps one instance that registers the GUI transition clip and plays it on demand through the
 * static Play.
 */
using UnityEngine;

public class TransitionSound : PlaysSounds {

	private static TransitionSound _instance = null;

	public override void Start () {
		// Set before base.Start so the base class sees these values.
		_fixedAudioName 			= "transition";
		_createAudioSource 			= true;
		_soundCategory 				= "GUI";
		_fetchRandomSoundFromCat 	= false;
		_playOnStart 				= false;
		_soundType					= SoundType.SFX;
		_useVolume					= 1.0f;
		_useRandomVolume			= false;
		_usePitch					= 1.0f;
		_useRandomPitch				= false;
		
		// A later copy disables and destroys itself, leaving the first instance in charge.
		if (_instance != null && _instance != this) {
			enabled = false;
			Destroy (this);
			return;
		}
		
		SoundManager.Instance.RegisterSound(_soundCategory, _fixedAudioName, Resources.Load ("Audio/GUI/transition") as AudioClip);
		_instance = this;
		base.Start();
	}
	
	public static void Play() {
		// Does nothing until an instance has started.
		if (_instance == null) {
			return;
		}
		
		_instance.PlaySound();
	}
}
