/*
 * Builds sprites for GameObjects from per-layer XML sprite descriptions. Each SpriteManager layer
 * has a matching XmlDocument from GeneratedSpriteXml. A sprite's pixel rectangle and animations
 * are read from its Sprite node, and the manager creates the sprite from them. Awake copies the
 * scene instance's settings into static fields that every static method reads, so addSprite and
 * sortDrawingOrder need that Awake to have run. The two shorter addSprite overloads forward to the
 * third, which does the lookup.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class SpriteLoader : MonoBehaviour
{
	public SpriteManager[] _spriteManagers;
	public float 		_pixelsPerWorldUnit = 64;

	/// <summary>
	/// Static copies let the static API work without an instance reference; each later Awake
	/// overwrites them with its own settings.
	/// </summary>
	private static float 			_staticPixelsPerWorldUnit;
	private static SpriteManager[] 	_staticSpriteManagers;
	private static XmlDocument[] 	_spritesXmls;
	private static SpriteLoader 	_instance;
	
	public void Awake()
	{
		_instance = this;

		_staticPixelsPerWorldUnit = _pixelsPerWorldUnit;
		_staticSpriteManagers = _spriteManagers;
		// The XML documents are assigned once and kept across later Awakes.
		if(_spritesXmls == null)
		{
			_spritesXmls = GeneratedSpriteXml.xmlDocuments;
		}
	}

	/// <summary>
	/// True only when a manager array exists and its first slot is set; other layers are not
	/// checked.
	/// </summary>
	public static bool IsReady()
	{
		return
			_staticSpriteManagers != null 
			&& _staticSpriteManagers.Length > 0 
			&& _staticSpriteManagers[0] != null;
	}

	public static void	sortDrawingOrder(bool delayed = false)
	{
		if(delayed)
		{
			// A delayed sort runs at the end of the current frame, through a coroutine on the most
			// recently awakened instance.
			_instance.StartCoroutine(DelayedSort());
		}
		else if(_staticSpriteManagers != null)
		{
			foreach(SpriteManager mgr in _staticSpriteManagers)
			{
				if(mgr != null)
				{
					mgr.SortDrawingOrder();	
				}
			}
		}
	}

	private static IEnumerator DelayedSort()
	{
		yield return new WaitForEndOfFrame();		

		sortDrawingOrder();
	}
	
	public	static Sprite	addSprite(string name, GameObject client, 
		  bool proportionalToWidth = true, float scaleX = 1, float scaleY = 1,
		  int spriteLayer = 0, bool useSpriteMapSize = false, int forceSpriteLayerOffsetInLoading = 0
		  		)
	{
		// Zero map and size offsets keep the rectangle exactly as stored in the XML.
		return addSprite(name, client, Vector2.zero, Vector2.zero,
						 useSpriteMapSize, proportionalToWidth, scaleX, scaleY,
						 spriteLayer, forceSpriteLayerOffsetInLoading);
	}

	public	static Sprite	addSprite(string name, GameObject client,
		  Vector2 mapPositionOffset, Vector2 sizeOffset,
		  bool proportionalToWidth = true, float scaleX = 1, float scaleY = 1,
		  int spriteLayer = 0, int forceSpriteLayerOffsetInLoading = 0)
	{
		// This overload never scales by the sprite map size.
		return addSprite(name, client, mapPositionOffset, sizeOffset, false,
						 proportionalToWidth, scaleX, scaleY,
						 spriteLayer, forceSpriteLayerOffsetInLoading);
	}
	
	public	static Sprite	addSprite(string name, GameObject client,
		  Vector2 mapPositionOffset, Vector2 sizeOffset,
		  bool useSpriteMapSize = false, 
		  bool proportionalToWidth = true, float scaleX = 1, float scaleY = 1,
		  int spriteLayer = 0, int forceSpriteLayerOffsetInLoading = 0
		  )
	{
		if(_staticSpriteManagers == null)
		{
			Debug.LogWarning("SpriteLoader::LoadSprite() failed because _staticSpriteManagers is NULL !");
			return null;
		}
		
		if(spriteLayer >= _staticSpriteManagers.Length || _staticSpriteManagers[spriteLayer] == null)
		{
			Debug.LogError("Invalid sprite layer " + spriteLayer + " supplied!");
			return null;
		}

		XmlNode spriteNode = null;
		bool exception = false;
		try
		{
			// The XML index is the layer plus forceSpriteLayerOffsetInLoading, so one manager can
			// read another layer's sprite file. An index past the array, or a name that breaks the
			// XPath query, ends in the catch below.
			spriteNode = _spritesXmls[spriteLayer + forceSpriteLayerOffsetInLoading].SelectSingleNode("Sprites/Sprite[@name='" + name + "']");
		}
		catch(System.Exception)
		{
			exception = true;
		}
		
		if(exception)
		{
			Debug.LogError("Could not look up the sprite ( SpriteLoader index: " + (spriteLayer + forceSpriteLayerOffsetInLoading) +" ): " + name);
			return null;
		}
		
		if(spriteNode == null)
		{
			Debug.LogError("Invalid sprite name supplied! The following does not exist in the given sprite file ( SpriteLoader index: " + (spriteLayer + forceSpriteLayerOffsetInLoading) +" ): " + name);
			return null;
		}
		
		// The attributes are pixel values in the sprite map. The offsets move the origin and
		// change the size, e.g. width 64 with sizeOffset.x -16 gives w 48.
		int x = int.Parse(spriteNode.SelectSingleNode("@left").InnerText)	+ (int)mapPositionOffset.x;
		int y = int.Parse(spriteNode.SelectSingleNode("@bottom").InnerText)	+ (int)mapPositionOffset.y;
		int w = int.Parse(spriteNode.SelectSingleNode("@width").InnerText)	+ (int)sizeOffset.x;
		int h = int.Parse(spriteNode.SelectSingleNode("@height").InnerText)	+ (int)sizeOffset.y;
		
		Sprite sprite;
		SpriteManager manager = _staticSpriteManagers[spriteLayer];
		
		if(useSpriteMapSize)
		{
			// World width follows the pixel width: 128 px at 64 pixels per unit gives scale 2,
			// which is then multiplied by scaleX when proportionalToWidth is set.
			float scale = w / _staticPixelsPerWorldUnit;
			
			if(proportionalToWidth)
			{
				scale *= scaleX;
			}
			
			sprite = manager.AddSprite(client, scale, x, y, w, h);
		}
		else if(proportionalToWidth)
		{
			// The single-scale form passes only scaleX; the branch below passes both scaleX and
			// scaleY.
			sprite = manager.AddSprite(client, scaleX, x, y, w, h);
		}
		else
		{
			sprite = manager.AddSprite(client, scaleX, scaleY, x, y, w, h);
		}
		
		// animations
		XmlNodeList animations = spriteNode.SelectNodes("Animation");
		if(animations.Count > 0)
		{
			foreach(XmlNode animationNode in animations)
			{
				string animationName = animationNode.SelectSingleNode("@name").InnerText;
				int loop = int.Parse(animationNode.SelectSingleNode("@loop").InnerText);
				int fps = int.Parse(animationNode.SelectSingleNode("@fps").InnerText);
				XmlNodeList frameNodes = animationNode.SelectNodes("Frame");
				int numFrames = frameNodes.Count;
				
				Vector2[] frames;
				if(numFrames == 1)
				{
					// doesn't animate with a single frame animation, so add the frame + one more
					frames = new Vector2[2];
				}
				else
				{
					frames = new Vector2[frameNodes.Count];
				}
				
				for(int i = 0, j = 0; i < numFrames; i++)
				{
					XmlNode frameNode = frameNodes[i];
					
					int left = int.Parse(frameNode.SelectSingleNode("@left").InnerText);
					int bottom = int.Parse(frameNode.SelectSingleNode("@bottom").InnerText);
					
					// Frame positions are turned from pixel coordinates into UV coordinates by the
					// manager that owns the texture.
					frames[j++] = manager.PixelCoordToUVCoord(new Vector2(left, bottom));
				}
				
				// if only one frame exists, duplicate it (read above about why)
				if(numFrames == 1)
				{
					frames[1] = frames[0];
				}
				
				sprite.AddAnimation(animationName, frames, fps, loop);
			}
		}
		return sprite;
	}
	
	public static Vector2	getSpriteSize(string spriteName, int spriteLayer = 0)
	{
		// Reads the raw pixel size with no offsets, using spriteLayer directly as the XML index
		// with no loading offset.
		XmlNode spriteNode = _spritesXmls[spriteLayer].SelectSingleNode("Sprites/Sprite[@name='" + spriteName + "']");
		
		float w = float.Parse(spriteNode.SelectSingleNode("@width").InnerText);
		float h = float.Parse(spriteNode.SelectSingleNode("@height").InnerText);

		return new Vector2(w,h);
	}

	public static Vector2	getSpriteSizeInWorldUnits(string spriteName, int spriteLayer = 0)
	{
		// Example: a 128x64 px sprite at 64 pixels per unit is 2x1 world units.
		return getSpriteSize(spriteName, spriteLayer) / _staticPixelsPerWorldUnit;
	}
}
