using UnityEngine;
using System.Collections;

public class TiledSprite : SpriteNameStorer
{
	public SpriteLayer	_spriteLayer;
	public int			_drawLayer;
	public Color		_tintColor = Color.white;
	public Vector2		_tileSize = Vector2.one;
	
	protected System.Collections.ArrayList _sprites;

	public void Start()
	{
		if(_sprites == null)
			_sprites = new System.Collections.ArrayList();
		
		Vector2 objectOriginalScale = transform.localScale;
		
		//Spawns a grid of sprites which enclose the object space.

		// How big is a sprite before it is affected by object.transform.localScale
		Vector2 localSpaceScale = new Vector2(1/objectOriginalScale.x, 1/objectOriginalScale.y);
		Vector2 numberOfTiles = new Vector2(objectOriginalScale.x / _tileSize.x, objectOriginalScale.y / _tileSize.y);
		Vector2 gridTopLeft = new Vector2(-objectOriginalScale.x * 0.5f + _tileSize.x * 0.5f,
										  -objectOriginalScale.y * 0.5f + _tileSize.y * 0.5f);
		Vector2 spriteMapSize = SpriteLoader.getSpriteSize(getSpriteName(), (int)_spriteLayer);

		for(int y = 0; y < numberOfTiles.y; y++)
		{
			for(int x = 0; x < numberOfTiles.x; x++)
			{
				Vector2 spriteMapOffset = Vector2.zero;
				Vector2 spriteMapSizeOffset = Vector2.zero;
				Vector3 localSpaceOffset = Vector3.zero;

				localSpaceOffset.x = gridTopLeft.x  + x * _tileSize.x;
				localSpaceOffset.y = gridTopLeft.y  + y * _tileSize.y;

				Vector2 localSpaceScaleTemp = _tileSize;

				if(x + 1 >= numberOfTiles.x) //if we are on the last column of sprites
				{
					localSpaceScaleTemp.x = objectOriginalScale.x - x * _tileSize.x; // the part of the _tileSize width that fits the remaining object width.
					spriteMapSizeOffset.x = -(spriteMapSize.x - (localSpaceScaleTemp.x/_tileSize.x * spriteMapSize.x));
					localSpaceOffset.x -= (_tileSize.x - localSpaceScaleTemp.x)* 0.5f;
				}

				if(y + 1 >= numberOfTiles.y) //if we are on the last row of sprites
				{
					localSpaceScaleTemp.y = objectOriginalScale.y - y * _tileSize.y; // the part of the tile height that fits the remaining object height.
					spriteMapSizeOffset.y = -(spriteMapSize.y - (localSpaceScaleTemp.y/_tileSize.y * spriteMapSize.y));
					localSpaceOffset.y -= (_tileSize.y - localSpaceScaleTemp.y)* 0.5f;
				}


				localSpaceScaleTemp.x *= localSpaceScale.x; // needs to also take into account the objects scale
				localSpaceScaleTemp.y *= localSpaceScale.y;
				localSpaceOffset.x *= localSpaceScale.x;
				localSpaceOffset.y *= localSpaceScale.y;

				Sprite spr = SpriteLoader.addSprite(getSpriteName(), gameObject, 
				                             spriteMapOffset, spriteMapSizeOffset,
				                             false, localSpaceScaleTemp.x, localSpaceScaleTemp.y,
				                             (int)_spriteLayer);

				spr.drawLayer = _drawLayer;
				spr.SetOffset(localSpaceOffset);
				spr.SetColor(_tintColor);
				_sprites.Add(spr);
			}
		}
	}

	public void OnDestroy()
	{
		if(_sprites == null || _sprites.Count == 0)
			return;

		foreach(Sprite spr in _sprites)
		{
			if(spr == null || spr.client == null) //if his sprite is already dead, 
				continue;
			spr.manager.RemoveSprite(spr);
		}
	}

	public void setTintColor(Color color)
	{
		_tintColor = color;
		if(_sprites != null)
		{
			foreach(Sprite spr in _sprites)
			{
				spr.SetColor(color);
			}
		}
	}

	public void OnDisable()
	{
		setShowing(false);
	}
	
	public void OnEnable()
	{
		setShowing(true);
	}

	public void setShowing(bool isShowing = true)
	{
		if(_sprites != null)
		{
			foreach(Sprite spr in _sprites)
			{
				if(spr != null)
				{
					if(isShowing)
					{
						spr.SetColor(_tintColor);
					}
					else
					{
						spr.SetColor(Color.clear);
					}
					spr.hidden = !isShowing;
				}
			}
		}
	}
}
