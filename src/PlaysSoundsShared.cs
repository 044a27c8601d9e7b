/*
 * Keeps one AudioSource per category-and-name pair, all on a single GameObject named SharedSounds,
 * so that several PlaysSoundsAdvanced players share one playback. Play binds the player to the
 * pair's source and starts it if idle. Stop removes the player and stops the source only once no
 * player remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows a sound to be shared by several players. As soon as the last player of a sound is stopped, the sound stops.
/// </summary>
public class PlaysSoundsShared
{
	#region Vars
	private Dictionary<string, List<GameObject>>	dictionary;
	
	/// <summary>
	/// Maps a group key to the players currently holding that group's source.
	/// </summary>
	private Dictionary<string, List<PlaysSoundsAdvanced>> _groups = new Dictionary<string, List<PlaysSoundsAdvanced>>();

	/// <summary>
	/// Maps a group key to its single source; all of these sources are components of _sourceObject.
	/// </summary>
	private Dictionary<string, AudioSource> _audioSources = new Dictionary<string, AudioSource>();

	private GameObject _sourceObject;
	#endregion

	#region Instance admin
	/// <summary>
	/// Protected constructor, so sigleton access is forced
	/// </summary>
	protected PlaysSoundsShared()
	{
            
	}
		
	//The only instance allowed
	static protected PlaysSoundsShared	instance = null;
		
	//Public static accessor to $instance
	public static PlaysSoundsShared Instance
	{
		get {
			if(instance == null)
			{
				instance = new PlaysSoundsShared();
			}
			return instance;
		}
	}
	#endregion
	
	/// <summary>
	/// Destroys everything, including the AudioSources it has launched
	/// </summary>
	public void Clear()
	{
		// Destroying the host object removes every shared source at once, and replacing the
		// instance drops all group records.
		GameObject.Destroy(_sourceObject);
		instance = new PlaysSoundsShared();
	}

	/// <summary>
	/// Plays a sound shared by all players of the same category and name
	/// </summary>
	/// <param name="soundCategory">
	/// Category to get the sound from
	/// </param>
	/// <param name="soundName">
	/// Actual sound name to play
	/// </param>
	/// <param name="soundPlayer">
	/// The player that wants to play the sound
	/// </param>
	public void Play(string soundCategory, string soundName, PlaysSoundsAdvanced soundPlayer)
	{
		// The key is a plain concatenation, so category "ui" and name "click" give "uiclick".
		string group = soundCategory + soundName;

		TryAdd(group, soundPlayer);

		if(_audioSources[group].clip == null)
		{
			_audioSources[group].clip = SoundManager.Instance.GetExact(soundCategory, soundName);
		}

		// A player joining a group whose source is already playing does not restart it.
		if (!_audioSources [group].isPlaying) {
			_audioSources[group].Play();
		}
	}

	public void Stop(PlaysSoundsAdvanced soundPlayer)
	{
		string group = string.Empty;
		// The group is found from the player's source reference. A player whose source is not a
		// shared one returns without any change.
		foreach(var pair in _audioSources)
		{
			if(pair.Value == soundPlayer._audioSource)
			{
				group = pair.Key;
				break;
			}
		}

		if(string.IsNullOrEmpty(group))
		{
			return;
		}

		if(_groups.ContainsKey(group))
		{
			if(_groups[group].Contains(soundPlayer))
			{
				_groups[group].Remove(soundPlayer);
			}
			if(_groups[group].Count == 0)
			{
				_audioSources[group].Stop();
			}
		}
		else
			Debug.LogWarning(group + " has never been played");
	}

	private void TryAdd(string group, PlaysSoundsAdvanced soundPlayer)
	{
		// The host object and each group's source are created on the first play of that key.
		if(!_audioSources.ContainsKey(group))
		{
			if(_sourceObject == null)
				_sourceObject = new GameObject("SharedSounds");

			AudioSource source = _sourceObject.AddComponent<AudioSource>();
			
			_audioSources.Add(group, source);
		}

		if(soundPlayer._audioSource == null)
		{
			// Mute is synced only when the source is first handed to a player, not in the
			// overwrite branch below.
			soundPlayer._audioSource = _audioSources[group];
			soundPlayer.SyncWithOptions();
		}
		else if(soundPlayer._audioSource != _audioSources[group])
		{
			//This is acactually totally acceptable, since the group gets it audiosource(s) from the first enabled player
			//and it might be this player that simply hasn't been able to Awake.
			Debug.LogWarning("Shared sound had an AudioSource set that wasn't registered as shared! This will now be overwritten.");
			soundPlayer._audioSource = _audioSources[group];
		}
		if(!_groups.ContainsKey(group))
		{
			_groups.Add(group, new List<PlaysSoundsAdvanced>());
		}
		if(!_groups[group].Contains(soundPlayer))
			_groups[group].Add(soundPlayer);
	}
}
