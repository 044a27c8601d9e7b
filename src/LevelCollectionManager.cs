/*
 * A lazily created singleton that decides which generated floor XMLs are playable, builds a
 * LevelCollection for each and keeps them sorted by floor number. Purchased non-standard floors
 * are kept as a list of file names. That list is read from PreviewLabs.PlayerPrefs on every reload
 * and written back by Save. Lookups find a collection by file name with a linear search. When no
 * floor matches, they return a sentinel such as 0, -1, false or an empty string, mostly with a log
 * message.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;

public class LevelCollectionManager
{
	/// <summary>
	/// Sorted ascending by floorAsFloat after each reload.
	/// </summary>
	private List<LevelCollection> _loadedCollections = null;
	/// <summary>
	/// File names of purchased floors, kept unique and in the order they were added.
	/// </summary>
	private List<string> _availableNonStandardCollections = null;
	private bool _hasInitialized = false;
	
	/// <summary>
	/// The list of file-name "keys".
	/// </summary>
	private List<string> _allFileNames;
	/// <summary>
	/// Parallel to _allFileNames: index i in each refers to the same floor.
	/// </summary>
	private XmlDocument[] _allFloorXmls;
	
	#region Constructors
	protected LevelCollectionManager()
	{
		_loadedCollections = new List<LevelCollection>();
		if(_availableNonStandardCollections == null)
		{
			_availableNonStandardCollections = new List<string>();
		}
		
		// Loads the collections right away, so the first Instance access reads player prefs and
		// parses every available floor.
		Initialize();
	}
	
	private static LevelCollectionManager instance=null;
	public static LevelCollectionManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LevelCollectionManager();
			}
			return instance;
		}
	}
	#endregion
	
	private void Initialize ()
	{
		if (_hasInitialized)
		{
			return;
		}
		
		ReloadCollections(true);
		var loadedCount = _loadedCollections.Count;
		var extCount = _availableNonStandardCollections.Count;
		// Counts as initialized only when something was loaded or purchased. Only the constructor
		// calls Initialize.
		_hasInitialized = loadedCount > 0 || extCount > 0;
	}
	
	#region Public methods
	public float GetFloorNumber(string floorKey)
	{
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorKey) == 0)
			{
				col = collection;
				break;
			}
		}
		
		if (col != null)
		{
			return col.floorAsFloat;
		}
		Debug.LogWarning("LevelCollectionManager::GetIsAllClearOnFloor() => Floor with fileName \"" + floorKey + "\" not found !");
		return 0;
	}
	
	public int GetTotalNumberOfCollectedStars()
	{
		int total = 0;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if (collection == null)
			{
				continue;
			}
			total += collection.getMedalsCollected();
		}
		
		return total;
	}
	
	public int GetTotalNumberOfSpecialConditionsMet()
	{
		int total = 0;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if (collection == null)
			{
				continue;
			}
			total += collection.getSpecialConditionCount();
		}
		
		return total;
	}
	
	public void Save ()
	{
		// Only purchased floors are saved. Call this after AddNonStandardCollection and before
		// ReloadCollections, because a reload replaces the list with what player prefs hold.
		SaveBoughtFloorsToPlayerPrefs();
	}
	
	public bool IsBought(string fileName)
	{
		if(_availableNonStandardCollections == null || _availableNonStandardCollections.Count == 0)
		{
			return false;
		}
		
		if(string.IsNullOrEmpty(fileName))
		{
			return false;
		}
		
		// Needs an exact, case-sensitive match on the file name.
		bool floorIsBought = _availableNonStandardCollections.Contains(fileName);
		return floorIsBought;
	}
	
	public void ReloadCollections(bool includeNonStandard = true)
	{
		// Rebuilds the purchase list from player prefs first, dropping any unsaved additions,
		// because the availability check below depends on that list.
		LoadBoughtFloorsFromPlayerPrefs();
		
		if(_loadedCollections == null)
		{
			_loadedCollections = new List<LevelCollection>();
		}
		else
		{
			_loadedCollections.Clear();
		}
		_allFloorXmls = GeneratedLevelCollectionXml.xmlDocuments;			
		_allFileNames = new List<string>();
		_allFileNames.AddRange(GeneratedLevelCollectionXml._files);
		var length = _allFileNames.Count;
		for (int i = 0; i < length; ++i)
		{
			// Assumes GeneratedLevelCollectionXml.xmlDocuments holds at least as many documents as
			// _files holds names, in the same order.
			if (IsCollectionAvailable(_allFloorXmls [i], _allFileNames [i])
				|| _availableNonStandardCollections.Contains(_allFileNames[i]))
			{
				AddCollection (_allFloorXmls [i], _allFileNames [i]);
			}
		}
		
		// For example, floors "10", "2" and "2b" end up ordered 2, 2b, 10, because their numeric
		// values are compared rather than their strings.
		_loadedCollections.Sort(CompareFloors);
	}
	
	public List<LevelCollection> GetLoadedFloors()
	{
		return _loadedCollections;
	}
	
	public string RealNameFromFileName(string floorFileName)
	{
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorFileName) == 0)
			{
				col = collection;
				break;
			}	
		}
		
		if (col != null)
		{
			return col.name;
		}
		UnityEngine.Debug.LogWarning("LevelCollectionManager::RealNameFromFileName() => Floor with fileName \"" + floorFileName + "\" not found !");
		return string.Empty;
	}
	
	public bool GetIsAllClearOnFloor(string floorFileName)
	{
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorFileName) == 0)
			{
				col = collection;
				break;
			}
		}
		
		if (col != null)
		{
			return col.isAllClear;
		}
		Debug.LogWarning("LevelCollectionManager::GetIsAllClearOnFloor() => Floor with fileName \"" + floorFileName + "\" not found !");
		return false;
	}
	
	public int GetMedalsInCollection(string floorKey, out int total)
	{
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorKey) == 0)
			{
				col = collection;
				break;
			}
		}
		if (col == null)
		{
			UnityEngine.Debug.Log("LevelCollectionManager::GetMedalsInCollection() =>  Floor with fileName \"" + floorKey + "\" not found !");
			total = -1;
			return -1;
		}
		// Each level is worth up to 3 medals, so a 5-level floor reports a total of 15.
		total = col.levelsCount * 3;
		return col.getMedalsCollected();
	}
	
	public int GetSpecialConditionPercentageOnFloor(string floorFileName)
	{	
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorFileName) == 0)
			{
				col = collection;
				break;
			}
		}

		if(col == null)
		{
			// An unknown floor gives -1 here, with no log message.
			return -1;
		}
		
		float floatCleared = (float)col.getSpecialConditionCount();
		float floatTotal = (float)col.levelsCount;
		// With 5 levels and 2 special conditions met, this gives 2 / 5 * 100 = 40. The result is
		// truncated, so 2 of 3 gives 66.
		int percentCleared = (int)((floatCleared / floatTotal) * 100);
		return percentCleared;
	}
	
	public int GetMedalCollectionPercentageOnFloor(string floorFileName, out string floorRealName)
	{
		bool isAllClear = false;
		// This overload is for callers that do not need the all-clear flag.
		return GetMedalCollectionPercentageOnFloor(floorFileName, out floorRealName, out isAllClear);
	}
	
	public int GetMedalCollectionPercentageOnFloor(string floorFileName, out string floorRealName, out bool isAllClear)
	{
		// The out values are set first, so they hold an empty name and false when the floor is not
		// found.
		isAllClear = false;
		floorRealName = string.Empty;
		LevelCollection col = null;
		foreach(LevelCollection collection in _loadedCollections)
		{
			if(string.Compare(collection.fileName, floorFileName) == 0)
			{
				col = collection;
				break;
			}
		}
		
		if(col == null)
		{
			Debug.LogWarning("LevelCollectionManager::GetMedalCollectionPercentageOnFloor() =>  Floor with fileName \"" + floorFileName + "\" not found !");
			return -1;
		}
		
		floorRealName = col.name;
		isAllClear = col.isAllClear;

		return col.getMedalCollectionPercentage();
	}
	#endregion

	#region Convenience methods to work with nonStandard collections on LevelCollectionManager
	public List<string> GetNonStandardFloors()
	{
		return _availableNonStandardCollections;
	}
	
	public void AddNonStandardCollection(string name)
	{
		// Keeps the list free of duplicates. The addition lasts only until the next reload unless
		// Save runs in between.
		if(!_availableNonStandardCollections.Contains(name))
		{
			_availableNonStandardCollections.Add(name);
		}
	}
	#endregion
	
	/// <summary>
	/// Returns true if the floor is standard.
	/// </summary>
	/// <returns><c>true</c>, if floor standard was ised, <c>false</c> otherwise.</returns>
	/// <param name="floorKey">Floor key.</param>
	public bool IsFloorStandard(string floorKey)
	{
		if (_allFileNames == null)
		{
			return false;
		}
		
		// floorKey must be one of the generated file names. Because this reads the raw XML, it
		// also works for floors that are not loaded.
		XmlDocument collectionXml = _allFloorXmls [_allFileNames.IndexOf(floorKey)];
		XmlNode isStandard = collectionXml.SelectSingleNode("LevelCollection/@standard");
		if(isStandard != null)
		{
			return bool.Parse(isStandard.InnerText);
		}
		return false;
	}
	
	#region local save methods for bought floors
	/// <summary>
	/// Loads the bought floors from player prefs.
	/// </summary>
	private void LoadBoughtFloorsFromPlayerPrefs()
	{
		if(_availableNonStandardCollections == null)
		{
			_availableNonStandardCollections = new List<string>();			
		}
		else
		{
			_availableNonStandardCollections.Clear();
		}
		
		// Purchased floors are stored as one string of file names separated by '|', so a file name
		// must not contain that character.
		string boughtFloors = PreviewLabs.PlayerPrefs.GetString("nonStandardCollections", string.Empty);	
		if(!string.IsNullOrEmpty(boughtFloors))
		{
			string[] all = boughtFloors.Split(new char[]{'|'});	
			if(all != null && all.Length > 0)
			{
				for(int i = 0; i < all.Length; i ++)
				{
					string nonStandard = all[i];
					// Entries are trimmed and blank ones skipped, so stray separators or spaces do
					// no harm. AddNonStandardCollection drops duplicates.
					if(!string.IsNullOrEmpty(nonStandard.Trim()))
					{
						AddNonStandardCollection(nonStandard.Trim());
					}					
				}
			}
		}
	}

	/// <summary>
	/// Saves the bought floors to player prefs.
	/// </summary>
	private void SaveBoughtFloorsToPlayerPrefs()
	{
		if(_availableNonStandardCollections == null || _availableNonStandardCollections.Count == 0)
		{
			// An empty list is stored as an empty string, which loading reads back as no
			// purchases.
			PreviewLabs.PlayerPrefs.SetString("nonStandardCollections", string.Empty);
			return;
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		_availableNonStandardCollections.ForEach(s => {
			sb.Append(s + "|");
		});
		
		string boughtFloors = sb.ToString();
		// Drops the trailing separator, so names a and b are stored as "a|b".
		boughtFloors = boughtFloors.Substring(0, boughtFloors.Length-1);
		PreviewLabs.PlayerPrefs.SetString("nonStandardCollections", boughtFloors);
		PreviewLabs.PlayerPrefs.Flush();
	}
	#endregion
	
	
	#region Private methods
	private bool IsCollectionAvailable(XmlDocument collectionXml, string name)
	{
		bool isAvailable = false;	
		// In the lite build the lite attribute decides availability, and otherwise the standard
		// attribute does. A floor that fails that test is still available if it has been
		// purchased.
		if(Version.lite)
		{
			XmlNode isLite = collectionXml.SelectSingleNode("LevelCollection/@lite");
			if(isLite != null)
			{
				bool setAsAvailable = bool.Parse(isLite.InnerText);
				if(setAsAvailable)
				{
					isAvailable = true;
				}
			}
		}
		else
		{
			XmlNode isStandard = collectionXml.SelectSingleNode("LevelCollection/@standard");
			if(isStandard != null)
			{
				bool setAsAvailable = bool.Parse(isStandard.InnerText);
				if(setAsAvailable)
				{
					isAvailable = true;
				}
			}
		}
		
		if(!isAvailable)
		{
			isAvailable = _availableNonStandardCollections.Contains(name);
		}
		
		return isAvailable;
	}

	/// <summary>
	/// Adds the collection.
	/// </summary>
	/// <param name='collectionXml'>
	/// Collection xml.
	/// </param>
	private void AddCollection(XmlDocument collectionXml, string fileName)
	{
		_loadedCollections.Add(new LevelCollection(collectionXml, fileName));
	}
	
	private static int CompareFloors(LevelCollection x, LevelCollection y)
	{
		float xVal = x.floorAsFloat;
		float yVal = y.floorAsFloat;
		// Sorts ascending by numeric floor value. Equal values compare as 0, and List.Sort does
		// not keep their original order.
		return xVal.CompareTo(yVal);
	}
	#endregion
}
