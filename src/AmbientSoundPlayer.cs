/*
 * Loads one clip from Resources at Audio/<category>/<name>, registers it with SoundManager, and
 * hands it to a PlaysSounds component that it adds at runtime as a music player that plays on
 * start. An empty name, an empty category or a missing clip logs an error and disables the
 * component before anything is registered.
 */
using UnityEngine;

public class AmbientSoundPlayer : MonoBehaviour {

	public string _soundName = string.Empty;
	public string _soundCategory = string.Empty;
	public float _volume = 1f;
	
	private const string _preSoundCategory = "ambient_";
	
	private string _soundUrl;
	
	// Use this for initialization
	public void Start () {
		
		bool failed = false;
		
		_soundName = _soundName.Trim();
		_soundCategory = _soundCategory.Trim();
		
		AudioClip clip = null;
		
		//Simple check
		if (string.IsNullOrEmpty(_soundName))
		{
			failed = true;
			Debug.LogError("Error: Empty SoundName !");
		}
		else if (string.IsNullOrEmpty(_soundCategory))
		{
			failed = true;
			Debug.LogError("Error: Empty SoundCategory !");
		}
		else
		{
			//Express the path to the sound
			_soundUrl = string.Format("Audio/{0}/{1}", _soundCategory, _soundName);
			
			//Fetch the sound - contained only in resources
			clip = Resources.Load(_soundUrl) as AudioClip;
			
			//Make sure the sound was found
			if (clip == default(AudioClip))
			{
				failed = true;
				Debug.LogError(string.Format("AmbientSoundPlayer failed to load sound at \"{0}\"", _soundUrl));
			}
		}
		
		//Did it fail ?
		if (failed)
		{
			//Disable it
			enabled = false;
		
			//End here
			return;
		}
		
		//Assure volume range
		_volume = Mathf.Clamp01(_volume);
		
		/*
		 * Register the sound in SoundManager
		 */
		//Register sound 
		SoundManager.Instance.RegisterSound(_soundCategory, _soundName, clip);
		
		/*
		 * Setup sound player
		 */
		PlaysSounds soundPlayer = gameObject.AddComponent<PlaysSounds>();
		soundPlayer._audioSource = null;
		soundPlayer._createAudioSource = true;
		soundPlayer._fetchRandomSoundFromCat = false;
		soundPlayer._useVolume = _volume;
		soundPlayer._usePitch = 1f;
		soundPlayer._soundCategory = _soundCategory;
		soundPlayer._soundType = PlaysSounds.SoundType.MUSIC;
		soundPlayer._fixedAudioName = _soundName;
		soundPlayer._playOnStart = true;
		// Init is called directly so the AudioSource exists now, before the new component's own
		// Start runs. The _hasInit guard stops that later Start from replacing the source, and
		// that Start then applies the music mute option and plays.
		soundPlayer.Init();
		
		//Fetch Z depth
		float pos = Mathf.Floor(Mathf.Abs(soundPlayer._audioSource.transform.localPosition.z));
		
		// The distances bracket the rounded-down absolute local z by 10 units each way: z = -25.6
		// gives 25, so min 15 and max 35.
		soundPlayer._audioSource.minDistance = pos - 10f;
		soundPlayer._audioSource.maxDistance = pos + 10f;
	}
}
