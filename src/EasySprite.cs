/*
 * Wraps one sprite from the shared sprite managers for its GameObject. SpriteLoader.addSprite
 * creates the sprite either in Start or on first read of the sprite property. The sprite then gets
 * its offset, draw layer, visibility and start animation. Hiding sets the tint to clear as well as
 * the hidden flag, and OnEnable and OnDisable both go through setShowing. OnDestroy hands the
 * sprite back to its manager.
 */
using UnityEngine;
using System;

public class EasySprite : SpriteNameStorer
{
	public bool 		_proportionalToWidth = true;
	public bool 		_useSpriteMapSize;
	public bool			_initSpriteAtStart = true;
	public Vector3		_initialOffset;
	public Vector2 		_localScale = new Vector2(1,1);
	public Color		_defaultTint = Color.white;
	public bool			_isDefaultFacingLeft;
	public SpriteLayer	_spriteManagerLayer;
	public int			_drawLayer;
	public string		_startAnimation;

	/* Hack, see SpriteLoader::addSprite */
	public int			_forceSpriteLoadingOffset;

	private Sprite		_sprite;
	private Transform	_transform;

	/// <summary>
	/// Facing away from the default turns the object 180 degrees about Y, and facing the default
	/// resets it to no rotation.
	/// </summary>
	private static Quaternion _invertedFacingRotation = Quaternion.Euler(0,180,0);
	private static Quaternion _defaultFacingRotation = Quaternion.Euler(0,0,0);

	public void	Start()
	{	
		_transform = transform;
		// A sprite already made early, for example through the sprite property or an explicit
		// initSprite call, is not made again.
		if(_sprite == null && _initSpriteAtStart)
		{
			initSprite();
		}
	}

	public void OnDestroy()
	{
		if(_sprite != null)
			_sprite.manager.RemoveSprite(_sprite);
	}

	public Sprite	sprite
	{
		get
		{
			if(_sprite == null)
			{
				initSprite();
			}
			return _sprite;
		}
	}
	
	private void initSprite()
	{
		initSprite(_spriteName);
	}

	public void initSprite(string spriteName)
	{
		_sprite = SpriteLoader.addSprite(spriteName, gameObject, _proportionalToWidth, _localScale.x, _localScale.y, (int)_spriteManagerLayer, _useSpriteMapSize, _forceSpriteLoadingOffset);
		
		if(_sprite == null)
		{
			Debug.LogWarning("EasySprite failed to add sprite to SpriteLoader !" + "\nParent: " + gameObject.name);
		}
		else
		{
			if(!_initialOffset.Equals(Vector3.zero))
				_sprite.SetOffset(_initialOffset);
			_sprite.drawLayer = _drawLayer;
			
			//Hack to fix hide after init not working
			setShowing(true); 
			
			if(_startAnimation != null && _startAnimation.Length > 0)
			{
				playAnim(_startAnimation);
			}
		}
	}

	public void playAnim(string name)
	{
		sprite.PlayAnim(name, true);
	}

	public void	face(bool left)
	{
		// _transform is only set in Start, so face needs Start to have run; with default facing
		// left, left=true gives no rotation and left=false the 180 degree turn.
		if(left == _isDefaultFacingLeft)
		{
			_transform.localRotation = _defaultFacingRotation;
		}
		else
		{
			_transform.localRotation = _invertedFacingRotation;
		}
	}

	public void	setColor(Color color)	
	{
		if(sprite != null)
			sprite.SetColor(color);
	}

	public void OnDisable()
	{
		setShowing(false);
	}

	public void OnEnable()
	{
		setShowing(true);
	}

	public bool IsHidden()
	{
		return _sprite == null || _sprite.hidden;
	}

	public void setShowing(bool isShowing = true)
	{
		if( _sprite != null)
		{
			if(isShowing)
			{
				setColor(_defaultTint);
			}
			else
			{
				setColor(Color.clear);
			}
			_sprite.hidden = !isShowing;
		}
	}
}
