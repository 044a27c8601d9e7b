/*
 * Applies the saved mute preference to every loaded AudioSource and to an inspector-assigned list.
 * It runs once when an instance awakes, which then destroys its own GameObject.
 */
using UnityEngine;

public class AudioMuter : MonoBehaviour
{
	public AudioSource[] _muteThesePrefabs;
	
	
	
	
	private static AudioMuter _instance;
	
	
	
	
	
	public static void mute()
	{
		bool mute = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
		
		AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource s in sources)
		{
			s.mute = mute;
		}
		
		// After Destroy completes, Unity treats the destroyed instance as false, so later calls
		// skip the prefab list.
		if(_instance){
			_instance.mutePrefabs(mute);
		}
	}
	
	private void mutePrefabs(bool mute)
	{
		if(_muteThesePrefabs != null)
		{
			foreach(AudioSource s in _muteThesePrefabs)
			{
				s.mute = mute;
			}
		}
	}
	
	private void Awake()
	{
		_instance = this;
		mute();
		Destroy(this.gameObject);
	}
}
