/*
 * Holds a sprite name in a serialized field, exposed through overridable get and set methods.
 */
using UnityEngine;

public class SpriteNameStorer : MonoBehaviour
{
	public string 	_spriteName;

	public virtual string getSpriteName()
	{
		return _spriteName;
	}
	
	public virtual void setAttribute_SPRITE_NAME(string name)
	{
		_spriteName = name;
	}
}
