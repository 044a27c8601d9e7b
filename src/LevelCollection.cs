/*
 * Reads one floor's XML into several values: a floor label, a sortable numeric floor value, flags,
 * a menu theme, shop data and the names of its levels. Everything is parsed once in the
 * constructor. The remaining members return these values or sum per-level grades, special
 * conditions and high scores from SaveSystem by file name and level index. Missing optional
 * attributes fall back to defaults, while a missing floor attribute throws.
 */
using System;
using System.Linq;
using System.Xml;

public class LevelCollection
{
	[Serializable]
	public struct ShopInfo_Floor
	{
		public string _description;
		public int _spriteMapFile;
		public string _nameInSpriteMap;
		public bool _alreadyBoughtThis;
		public string _displayName;
		public int _price;
        public string _thumbnail;

		public override string ToString()
		{
			return string.Format("description = \"{0}\", spriteMapFile = \"{1}\", nameInSpriteMap = \"{2}\", displayName = \"{3}\", Price = {4}", _description, _spriteMapFile, _nameInSpriteMap, _displayName, _price);
		}

		public static ShopInfo_Floor Invalid()
		{
			return new ShopInfo_Floor()
			{
				_description = string.Empty
				, _spriteMapFile = -1
				, _nameInSpriteMap = string.Empty
				, _displayName = "INVALID"
				, _price = -1
                , _thumbnail = "INVALID"
			};
		}
	}
	
	/// <summary>
	/// Numeric form of _floorAsString, used to order floors. It is set by setComparableFloorNumber.
	/// </summary>
	private float _floorAsFloat;
	private string _floorAsString;
	private string _fileName;
	private string _name;
    private int _levelsCount;
	private bool _isStandardFloor;
	private bool _isLiteFloor;
	private ShopInfo_Floor _levelShopBlueprint;
	private string _menuTheme;
	
	private string[] _levelNames = null;

	public LevelCollection(XmlDocument collectionXml, string fileName)
	{
		_floorAsString = collectionXml.SelectSingleNode("LevelCollection/@floor").InnerText;
		setComparableFloorNumber();
		
		_fileName = fileName;

		XmlNode isStandard = collectionXml.SelectSingleNode("LevelCollection/@standard");
		if(isStandard != null)
		{
			// bool.Parse accepts only true or false, ignoring case and surrounding spaces, and
			// throws on anything else.
			_isStandardFloor = bool.Parse(isStandard.InnerText);
		}
		
		XmlNode isLite = collectionXml.SelectSingleNode("LevelCollection/@lite");
		if(isLite != null)
		{
			_isLiteFloor = bool.Parse(isLite.InnerText);
		}

		XmlNode name = collectionXml.SelectSingleNode("LevelCollection/@name");
		if(name != null)
			_name = name.InnerText;
		
		XmlNode theme = collectionXml.SelectSingleNode("LevelCollection/@menuTheme");
		if(theme != null)
			_menuTheme = theme.InnerText;
		else
			_menuTheme = "Default";
		
		XmlNodeList shopInfoNodes = collectionXml.GetElementsByTagName("ShopInfo_Floor");
		if (shopInfoNodes != null && shopInfoNodes.Count > 0 && shopInfoNodes[0] != null)
		{
			XmlNode shopInfoNode = shopInfoNodes[0];
			// Only the first ShopInfo_Floor element in the document is read.
			_levelShopBlueprint = new ShopInfo_Floor();
			
			XmlNode innerNode = null;
			string tempString;
			
			innerNode = shopInfoNode.SelectSingleNode("@description");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = string.Empty;
			}
			_levelShopBlueprint._description = tempString;
			
			innerNode = shopInfoNode.SelectSingleNode("@spriteMapFile");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = string.Empty;
			}
			int parsedMapFileInt = 0;
			bool result = int.TryParse(tempString, out parsedMapFileInt);
			if (result)
			{
				// A number that is not a defined SpriteLayer value becomes 999, and so does text
				// that is not a number.
				if (!(Enum.IsDefined(typeof(SpriteLayer), parsedMapFileInt)))
				{
					parsedMapFileInt = (int)SpriteLayer.INVALID;
				}
				_levelShopBlueprint._spriteMapFile = parsedMapFileInt;
			}
			else
			{
				_levelShopBlueprint._spriteMapFile = (int)SpriteLayer.INVALID;
			}
			
			innerNode = shopInfoNode.SelectSingleNode("@nameInSpriteMap");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = string.Empty;
			}
			_levelShopBlueprint._nameInSpriteMap = tempString;
			
			innerNode = shopInfoNode.SelectSingleNode("@thumb");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = string.Empty;
			}
			_levelShopBlueprint._thumbnail = tempString;
			
			innerNode = shopInfoNode.SelectSingleNode("@displayName");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = "NO NAME in xml";
			}
			_levelShopBlueprint._displayName = tempString;
			
			innerNode = shopInfoNode.SelectSingleNode("@price");
			if (innerNode != null)
			{
				tempString = innerNode.Value.Trim();
			}
			else
			{
				tempString = string.Empty;
			}
			int parsedInt = 0;
			result = int.TryParse(tempString, out parsedInt);
			if (result)
			{
				_levelShopBlueprint._price = parsedInt;
			}
			else
			{
				// A missing or non-numeric price becomes 0, unlike the -1 used by Invalid.
				_levelShopBlueprint._price = 0;
			}
		}
        else
        {
		    // Without shop info the blueprint keeps default struct values: null strings, zero
		    // numbers and false.
		    UnityEngine.Debug.LogWarning(string.Format("Floor {0} does not define a <ShopInfo_Floor> needed for the shop", fileName));
        }
		
		XmlNode levels = collectionXml.SelectSingleNode("LevelCollection/Levels");
		if(levels == null)
		{
			UnityEngine.Debug.LogError(string.Format("No <Levels> defined in {0}.xml", fileName));
			// Returning here leaves _levelNames null and _levelsCount at 0. After that,
			// getLevelName throws, while the medal, condition and score sums return 0.
			return;
		}
		
		XmlNodeList levelNodes = levels.SelectNodes("*");
		if(levelNodes == null || levelNodes.Count == 0)
		{
			UnityEngine.Debug.LogError(string.Format("No <Level> nodes within the <Levels> node in {0}.xml", fileName));
			return;
		}
		
		// Every element within Levels counts as a level (comments and whitespace do not), and its
		// node name is stored as the level name.
		_levelsCount = levelNodes.Count;
		_levelNames = new string[_levelsCount];
		for(int i = 0; i < _levelsCount; i++)
		{
			XmlNode node = levelNodes[i];
			_levelNames[i] = node.Name;
		}
	}

	public ShopInfo_Floor GetShopData()
	{
		return _levelShopBlueprint;
	}
	
	/// <summary>
	/// Digits are counted across the whole string, but only that many leading characters are
	/// parsed, so the label needs its digits first. For "7" the value is 7. For "7b" the digits
	/// give 7, and the hash code of 'b', multiplied by 0.1 until it is no more than 1, is added as
	/// a fraction. A lettered floor therefore sorts after its plain number.
	/// </summary>
	private void setComparableFloorNumber()
	{
		int len = _floorAsString.Length;
		int result;
		int index = 0;
		for(int i = 0; i < len; i++)
		{
			if (int.TryParse(_floorAsString[i].ToString(), out result))
			{
				index++;
			}
		}
		
		// Throws when the label does not start with a digit, since the prefix is then empty.
		_floorAsFloat = float.Parse(_floorAsString.Substring(0, index));
		if (index < len)
		{
			float appendix = (float)_floorAsString[index].GetHashCode();
			
			while (appendix > 1f)
			{
				appendix = appendix * 0.1f;
			}
			
			_floorAsFloat += appendix;
		}
	}

	public string getLevelName (int index)
	{
		return _levelNames[index];
	}

	#region Accessors

	public float floorAsFloat
	{
		get
		{
			return _floorAsFloat;
		}
	}
	
	public string floorAsString
	{
		get
		{
			return _floorAsString;
		}
	}
	
	public string fileName
	{
		get
		{
			return _fileName;
		}
	}

	public string name
	{
		get
		{
			return _name;
		}
	}

	public string menuTheme
	{
		get
		{
			return _menuTheme;
		}
	}

    public int levelsCount
	{
		get
		{
            return _levelsCount;
		}
	}
	
	public bool isStandardFloor
	{
		get
		{
			return _isStandardFloor;
		}
	}

	public bool isLiteFloor
	{
		get
		{
			return _isLiteFloor;
		}
	}

	#endregion
	
	#region Convenience methods to get medals and special conditions from the save system
	/// <summary>
	/// Each level's grade is added as its medal count.
	/// </summary>
	public int getMedalsCollected()
	{
		int medals = 0;
		for(int i = 0; i < _levelsCount; i++)
		{
			medals += SaveSystem.getGrade(_fileName, i);
		}
		return medals;
	}

	/// <summary>
	/// Each level can give at most 3 medals. For example, 4 levels with 7 medals give 7 / 12 * 100
	/// = 58.3, which is truncated to 58.
	/// </summary>
	public int getMedalCollectionPercentage()
	{
		float totalCollected = 0;
		for(int i = 0; i < _levelsCount; i++)
		{
			totalCollected += (float)SaveSystem.getGrade(_fileName, i);
		}
		
		float maxMedalsCollectible = 3f * _levelsCount;
		int percentCleared = (maxMedalsCollectible > 0) ? (int)((totalCollected / maxMedalsCollectible) * 100) : 0;
		return percentCleared;
	}

	public int getSpecialConditionCount()
	{
		int count = 0;
		for(int i = 0; i < _levelsCount; i++)
		{
			if(SaveSystem.getSpecialCondMet(_fileName, i) == true)
				count++;
		}
		return count;
	}

	public int getTotalScore()
	{
		int score = 0;
		for(int i = 0; i < _levelsCount; i++)
		{
			score += SaveSystem.getHighScore(_fileName, i);
		}
		return score;
	}
	#endregion

	public bool isAllClear
	{
		get
		{
			// Only the last level's cleared state is checked.
			return SaveSystem.getLevelIsCleared(_fileName, _levelsCount-1);	
		}
	}
}
