/*
 * Holds every registered clip in a dictionary from category to a list of name-and-clip pairs,
 * reached through a singleton created on first access. Registration rejects empty input and
 * duplicates within a category. Lookups return a clip by exact name, a random clip chosen with a
 * temporary seed, or whole lists, and null stands for nothing registered or found. Single
 * categories or the whole store can be cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles the sounds
/// </summary>
public class SoundManager
{
	/// <summary>
	/// A struct containing both the AudioClip and its unique identifier
	/// </summary>
	[Serializable]
	public struct TumblerSound
	{
		public string 		soundName;
		public AudioClip	sound;
		
		/// <summary>
		/// Checks whether this sound's isReadyToPlay is true
		/// </summary>
		/// <returns>
		/// True if the sound is valid and loaded
		/// </returns>
		public bool IsReadyToPlay()
		{
			if(sound == null)
			{
				return false;
			}
			
			return sound.isReadyToPlay;
		}
	}

	/// <summary>
	/// Null until RegisterSound passes its input checks, and null again after ClearAll, so every
	/// reader checks for null first.
	/// </summary>
	private Dictionary<string, List<TumblerSound>> 	registeredSounds;		//A dictionary mapping sounds to their category as keys

	/// <summary>
	/// Protected constructor, so sigleton access is forced
	/// </summary>
	protected SoundManager()
	{
			
	}

	private static SoundManager instance = null;

	public static SoundManager Instance
	{
		get {
			if(instance == null)
			{
				instance = new SoundManager();
			}
			return instance;
		}
	}

	#region Register
	/// <summary>
	/// Registers a sound, with its category
	/// </summary>
	/// <remarks>
	/// The sound and name cannot be empty, and there cannot be another sound with the same category and name, or with the same AudioClip
	/// </remarks>
	/// <param name='category'>
	/// The category
	/// </param>
	/// <param name='name'>
	/// The unique identifier for the sound
	/// </param>
	/// <param name='inSound'>
	/// The AudioClip to play
	/// </param>
	public bool RegisterSound(string category, string name, AudioClip inSound)
	{
		// An empty category or name, or a null clip, logs an error and returns false. A name or
		// clip already in the same category returns false without logging. Uniqueness is checked
		// per category only, so one clip may be registered under several categories.
		string preMessage = string.Format("SoundManager::RegisterSound(\"{0}\", \"{1}\", {2}) Failed!\n", category, name, inSound == null ? "NULL" : inSound.name);
		if(string.IsNullOrEmpty(category))
		{
			Debug.LogError(preMessage + "No category." );
			return false;
		}
		
		if(string.IsNullOrEmpty(name))
		{
			Debug.LogError(preMessage + "No name." );
			return false;
		}
		
		if(inSound == default(AudioClip))
		{
			Debug.LogError(preMessage + "No sound." );
			return false;
		}
		
		//Create it ?
		if(registeredSounds == null)
		{
			registeredSounds = new Dictionary<string, List<TumblerSound>>();
		}
		//Same way for the second time
		if(!registeredSounds.ContainsKey(category))
		{
			registeredSounds.Add(category, new List<TumblerSound>());
		}
		
		bool soundExists = false;
		bool nameExists = false;
		
		//Is there a sound with a matching name or a sound ?
		foreach(TumblerSound tumblerSound in registeredSounds[category])
		{
			//Is the sound already registered ?
			if(tumblerSound.sound == inSound)
			{
				soundExists = true;
			}
			
			// String.Compare with no options is case-sensitive and culture-aware, so "Hit" and
			// "hit" count as different names.
			if(String.Compare(tumblerSound.soundName, name) == 0)
			{
				nameExists = true;
			}
			
			//Check if it can end
			if(soundExists || nameExists)
			{
				break;
			}
		}
		
		//Something is match
		if(soundExists || nameExists)
		{
			return false;
		}
		
		registeredSounds[category].Add(new TumblerSound(){soundName = name, sound=inSound});
		
		return true;
	}
	#endregion
	
	#region Get
	/// <summary>
	/// Gets all the AudioClips registered
	/// </summary>
	/// <returns>
	/// The all sounds.
	/// </returns>
	public List<AudioClip> GetAll()
	{
		// Returns null before any registration, and an empty list once the store exists but holds
		// nothing.
		if(registeredSounds == null)
		{
			return null;
		}
		
		List<AudioClip> soundsToUse = new List<AudioClip>();
		//Go through each category
		foreach(KeyValuePair<string, List<TumblerSound>> pair in registeredSounds)
		{
			//Add all its sounds
			foreach(TumblerSound sound in pair.Value)
			{
				soundsToUse.Add(sound.sound);
			}
		}
		
		return soundsToUse;
	}
	
	/// <summary>
	/// Gets all the AudioClips from the specified category
	/// </summary>
	/// <returns>
	/// The all in category.
	/// </returns>
	/// <param name='categoryName'>
	/// Category name.
	/// </param>
	public List<AudioClip> GetAllInCategory(string categoryName)
	{
		if(string.IsNullOrEmpty(categoryName) || (registeredSounds == null) || (registeredSounds.Count == 0))
		{
			return null;
		}
		
		List<AudioClip> soundsToUse = new List<AudioClip>();
		
		//Try to get the category
		if(registeredSounds.ContainsKey(categoryName))
		{
			foreach(TumblerSound sound in registeredSounds[categoryName])
			{
				soundsToUse.Add(sound.sound);
			}
		}
		
		//Reset to null if nothing
		if(soundsToUse.Count == 0)
		{
			// Callers get null, never an empty list, for an unknown or emptied category.
			soundsToUse = null;
		}
		
		return soundsToUse;
	}

	/// <summary>
	/// Gets a random AudioClip from the specified category
	/// </summary>
	/// <returns>
	/// The random from category.
	/// </returns>
	/// <param name='categoryName'>
	/// Category name.
	/// </param>
	public AudioClip GetRandomFromCategory(string categoryName)
	{
		// The seed is the current millisecond times 1337, so millisecond 2 gives 2674. Calls
		// within the same millisecond use the same seed and pick the same index.
		return GetRandomFromCategory(categoryName, (int)(DateTime.Now.Millisecond * 1337f));
	}

	public AudioClip GetRandomFromCategory(string categoryName, int seed)
	{
		// The global Random seed is saved and restored after picking, so other Random users keep
		// their sequence. The early returns happen before the seed is changed.
		int oldSeed = UnityEngine.Random.seed;
		int index = -1;

		if (registeredSounds == null) {
			return null;		
		}

		lock (registeredSounds)
		{  
			if(string.IsNullOrEmpty(categoryName) || (registeredSounds == null) || (registeredSounds.Count == 0))
			{
				return null;
			}
			
			if(!registeredSounds.ContainsKey(categoryName) || registeredSounds[categoryName].Count == 0)
			{
				return null;
			}

			UnityEngine.Random.seed = seed;

			// The int Range excludes its upper bound, so a category of 3 clips yields an index
			// from 0 to 2.
			index = UnityEngine.Random.Range(0, registeredSounds[categoryName].Count);
		}
		
		UnityEngine.Random.seed = oldSeed;
		
		if (index == -1) {
			return null;		
		}
		
		return registeredSounds[categoryName][index].sound;
	}

	/// <summary>
	/// Gets a AudioClip with the specified category and name
	/// </summary>
	/// <returns>
	/// The exact.
	/// </returns>
	/// <param name='categoryName'>
	/// Category name.
	/// </param>
	/// <param name='soundName'>
	/// Sound name.
	/// </param>
	public AudioClip GetExact(string categoryName, string soundName)
	{
		// Logs a warning for an empty store, empty arguments or an unknown category. Returns null
		// without a warning when the category exists but no name matches; the first match wins.
		if(registeredSounds == null || registeredSounds.Count == 0)
		{
			Debug.LogWarning("SoundManager::GetExact() => There are NO registered sounds available !");
			return null;
		}
		//Make sure it all the params are valid
		if(string.IsNullOrEmpty(categoryName) || string.IsNullOrEmpty(soundName))
		{
			Debug.LogWarning("SoundManager::GetExact() => Invalid params !");
			return null;
		}
		
		AudioClip soundToUse = null;
		//Check if the category exists
		if(registeredSounds.ContainsKey(categoryName))
		{
			//Attempt to find the first one with the matching name
			foreach(TumblerSound sound in registeredSounds[categoryName])
			{
				if(String.Compare(soundName, sound.soundName) == 0)
				{
					soundToUse = sound.sound;
					break;
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("SoundManager::GetExact() => SoundCategory \"{0}\" not found !", categoryName));
		}
		
		return soundToUse;
	}
	#endregion

	/// <summary>
	/// Gets the number registered sounds
	/// </summary>
	/// <returns>
	/// The number registered sounds.
	/// </returns>
	public int GetNumRegisteredSounds()
	{
		if(registeredSounds == null)
		{
			return 0;
		}
		
		int numSounds = 0;
		foreach(KeyValuePair<string, List<TumblerSound>> pair in registeredSounds)
		{
			// Sums list sizes across categories; a category emptied by ClearCategory adds 0.
			numSounds += pair.Value == null ? 0 : pair.Value.Count;
		}
		
		return numSounds;
	}
	
	#region Clearing
	/// <summary>
	/// Clears out all sounds
	/// </summary>
	public void ClearAll()
	{
		if(registeredSounds != null)
		{
			registeredSounds.Clear();
			registeredSounds = null;
			// Dropping the dictionary and forcing a collection releases the references to the
			// clips; the next RegisterSound creates a new store.
			GC.Collect();
		}
	}
	
	/// <summary>
	/// Clears a specific category of sounds
	/// </summary>
	/// <param name='categoryName'>
	/// The category to clear.
	/// </param>
	/// <param name='removeCat'>
	/// If true, not only will all the sounds be gone, but the category too
	/// </param>
	public void ClearCategory(string categoryName, bool removeCat)
	{
		//Simple checks
		if(string.IsNullOrEmpty(categoryName) || (registeredSounds == null) || (registeredSounds.Count == 0))
		{
			return;
		}
		
		// With removeCat false the key stays with an empty list, so GetAllInCategory returns null
		// and GetExact finds no name for it.
		if(registeredSounds.ContainsKey(categoryName))
		{
			registeredSounds[categoryName].Clear();
			
			if(removeCat)
			{
				registeredSounds.Remove(categoryName);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Logs what sounds are loaded
	/// </summary>
	/// <param name='preText'>
	/// Pre text, to add to the error message
	/// </param>
	public void DEBUGInfo(string preText = "")
	{
		if(!string.IsNullOrEmpty(preText))
			preText = string.Format("{0}\n", preText);
		
		// This text is logged only when nothing is registered; otherwise the counts message
		// replaces it.
		string message = string.Format("{0}SoundManager::DEBUGInfo()\nNo sounds registered.", preText);
		
		if((registeredSounds == null) || (registeredSounds.Count == 0))
		{
			Debug.LogWarning(message);
		}
		else
		{
			int numCats = registeredSounds.Count;
			int numSounds = 0;
			foreach(KeyValuePair<string, List<TumblerSound>> pair in registeredSounds)
			{
				numSounds += pair.Value == null ? 0 : pair.Value.Count;
			}
			
			Debug.LogWarning(string.Format("{0}SoundManager::DEBUGInfo()\n{1}categories with a total of {2}sounds.", preText, numCats, numSounds));
		}
	}
}
