/*
 * One level tile in the level-select grid: it stores the level file and zero-based index, shows
 * the index plus one, and passes clicks to the LevelSelectMenu only while unlocked. Its stars are
 * a LevelGrade, hidden again whenever the tile is disabled.
 */
using UnityEngine;

public class LevelSelectItem : ClickableButton 
{
	public GameObject		_activeBackground	;
	public GameObject		_lockedBackground	;
	public GameObject		_specialConditionIndicator	;
	
	public LevelGrade		_grade			;
	
	public TextMesh			_indexText		;
	
	private bool	_specialConditionMet;
	private string	_levelFile				;
	private int		_index					;
	
	private bool 	_isUnlocked				;
	
	public string levelFile
	{
		get
		{
			return _levelFile;
		}
	}
	
	public int index
	{
		get
		{
			return _index;
		}
	}
	
	
	public void init(string levelFile, int index)
	{
		_levelFile = levelFile;
		_index = index;
		

		// Shown one-based: index 0 displays "1".
		_indexText.text = (index + 1).ToString();

		setIsCleared(false);
	}
	
	public override void Clicked ()
	{
		if(_isUnlocked)
		{
			LevelSelectMenu menu = FindObjectOfType(typeof(LevelSelectMenu)) as LevelSelectMenu;
			menu.itemSelected(this);
		}
	}
	
	public void setIsCleared(bool isCleared)
	{
	}
	
	public void setGrade(int grade, bool specialConditionMet = false)
	{
		_grade.setGrade(grade);
		_specialConditionMet = specialConditionMet;
	}
	
	/// <summary>
	/// Reads _specialConditionMet, so setGrade must run first for the special-condition indicator
	/// to be correct.
	/// </summary>
	public void setIsUnlocked(bool isUnlocked)
	{
		_grade.gameObject.SetActiveRecursively(isUnlocked);
		_indexText.gameObject.SetActiveRecursively(isUnlocked);
		_isUnlocked = isUnlocked;
		
		_activeBackground.active = isUnlocked;
		_lockedBackground.active = !isUnlocked;
		
		_specialConditionIndicator.active = isUnlocked && _specialConditionMet;
	}
	
	public void OnDisable()
	{
		 _grade.show(false);	
	}
	
	public void OnEnable ()
	{
	}
}
