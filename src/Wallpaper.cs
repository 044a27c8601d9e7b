/*
 * A level background that adds a colored sprite and stores two values as serialized level
 * attributes: its back color and the TiledSprite's tint.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(TiledSprite))]
public class Wallpaper : LevelObject 
{

    public string _backgroundSpriteName;
	public Color _backColor = Color.white;

	Sprite _backgroundSprite = null;

	public void Awake ()
	{
		base.Awake();

        Vector2 spriteSize = Vector2.one;
        _backgroundSprite = SpriteLoader.addSprite(_backgroundSpriteName, gameObject, false, spriteSize.x, spriteSize.y, (int)SpriteLayer.BACKGROUND, false, 0);
		_backgroundSprite.SetColor(_backColor);
		// Draw layer -100 and the z of 3 set below are fixed for every wallpaper.
		_backgroundSprite.drawLayer = -100;

		Vector3 pos = transform.position;
		pos.z = 3f;
		transform.position = pos;
	}

	//serialization-stuff
	public override string getOtherAttributes ()
	{			
		string[] names = new string[2];
		string[] values = new string[2];

		TiledSprite tiledSprite = GetComponent<TiledSprite>();

		names[0] = "backColor";
		values[0] = _backColor.ToString();

		names[1] = "frontColor";
		values[1] = tiledSprite._tintColor.ToString();

		return getParsedOtherAttributes(names, values);
	}
	
	protected override void setOtherAttributes(Hashtable attributes)
	{
		TiledSprite tiledSprite = GetComponent<TiledSprite>();
		// Both colors are read back from the strings getOtherAttributes wrote under backColor and
		// frontColor. The background sprite is recolored here if Awake has already created it.
		_backColor =  Util.StringUtils.StringToColor(attributes["backColor"] as string);
		tiledSprite.setTintColor(Util.StringUtils.StringToColor(attributes["frontColor"] as string)); 

		if (_backgroundSprite != null)
		{
			_backgroundSprite.SetColor(_backColor);
		}
	}

	public void OnDestroy ()
	{
		if (_backgroundSprite != null)
		{
			// The sprite is registered with its manager, so it is removed from that manager when
			// the wallpaper is destroyed.
			_backgroundSprite.manager.RemoveSprite(_backgroundSprite);
		}
	}
}
