// Stand-in for the SpriteManager plugin (SpriteManager, Sprite): a sprite renderer, plain. It draws
// nothing: a SpriteManager (one per sprite layer) keeps its sprites, each with its client object, size,
// offset, color, draw layer, hidden flag and sprite-sheet UV rectangle, and its Update steps the
// playing animations at their fps on the simulated clock (Time.deltaTime).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	/// <summary>Pixel size of this layer's sprite sheet, used to turn pixel coordinates into UVs.</summary>
	public int sheetWidth = 1024;
	public int sheetHeight = 1024;

	private List<Sprite> _sprites = new List<Sprite>();

	/// <summary>Host/test hook: the sprites this manager keeps, in drawing order.</summary>
	public IEnumerable<Sprite> sprites { get { return _sprites; } }

	/// <summary>A sprite of the given width; its height keeps the pixel rectangle's proportions.</summary>
	public Sprite AddSprite(GameObject client, float width, int left, int bottom, int pixelWidth, int pixelHeight)
	{
		float height = pixelWidth == 0 ? width : width * pixelHeight / pixelWidth;
		return AddSprite(client, width, height, left, bottom, pixelWidth, pixelHeight);
	}

	public Sprite AddSprite(GameObject client, float width, float height, int left, int bottom, int pixelWidth, int pixelHeight)
	{
		Sprite sprite = new Sprite(this, client, width, height,
			PixelCoordToUVCoord(new Vector2(left, bottom)),
			new Vector2(pixelWidth / (float)sheetWidth, pixelHeight / (float)sheetHeight));
		_sprites.Add(sprite);
		return sprite;
	}

	/// <summary>The sprite leaves this manager: it is no longer kept, animated or shown, and has no client.</summary>
	public void RemoveSprite(Sprite sprite)
	{
		if (sprite != null && _sprites.Remove(sprite))
		{
			sprite.Released();
		}
	}

	public void HideSprite(Sprite sprite)
	{
		sprite.hidden = true;
	}

	/// <summary>Orders the sprites by drawLayer (stable: equal layers keep their order).</summary>
	public void SortDrawingOrder()
	{
		_sprites = _sprites.OrderBy(s => s.drawLayer).ToList();
	}

	/// <summary>A pixel position on the sheet (from its top-left corner) as a UV coordinate (from its bottom-left).</summary>
	public Vector2 PixelCoordToUVCoord(Vector2 xy)
	{
		return new Vector2(xy.x / sheetWidth, 1f - xy.y / sheetHeight);
	}

	public void Update()
	{
		float dt = Time.deltaTime;
		foreach (Sprite sprite in _sprites.ToArray())
		{
			sprite.StepAnim(dt);
		}
	}
}

public class Sprite
{
	public delegate void AnimCompleteDelegate();

	private class Anim
	{
		public string name;
		public Vector2[] frames;
		public int fps;
		public int loopCycles;
	}

	public int drawLayer;
	public bool hidden;

	private float _width;
	private float _height;
	private Vector3 _offset;
	private Color _color = Color.white;
	private Vector2 _lowerLeftUV;
	private Vector2 _uvDimensions;
	private List<Anim> _anims = new List<Anim>();
	private Anim _anim;
	private int _frame;
	private float _frameTimer;
	private int _cyclesLeft;
	private bool _playing;
	private AnimCompleteDelegate _animComplete;

	internal Sprite(SpriteManager manager, GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions)
	{
		this.manager = manager;
		this.client = client;
		_width = width;
		_height = height;
		_lowerLeftUV = lowerLeftUV;
		_uvDimensions = uvDimensions;
	}

	public SpriteManager manager { get; private set; }
	/// <summary>The object the sprite is drawn on; null once its manager removed it.</summary>
	public GameObject client { get; private set; }
	public float width { get { return _width; } }
	public float height { get { return _height; } }
	public Color color { get { return _color; } }
	/// <summary>Host/test hook: where the sprite sits on its sheet (UV of its pixel rectangle's corner).</summary>
	public Vector2 lowerLeftUV { get { return _lowerLeftUV; } }

	/// <summary>Host/test hook: the name of the animation last played (null if none).</summary>
	public string currentAnimation { get { return _anim == null ? null : _anim.name; } }
	/// <summary>Host/test hook: the frame shown of that animation.</summary>
	public int currentFrame { get { return _frame; } }

	public void SetSizeXY(float width, float height)
	{
		_width = width;
		_height = height;
	}

	public void SetOffset(Vector3 offset)
	{
		_offset = offset;
	}

	public void SetColor(Color color)
	{
		_color = color;
	}

	/// <summary>Adds an animation of the given UV frames; loopCycles: 0 plays once, n repeats n more times, -1 loops for ever.</summary>
	public void AddAnimation(string name, Vector2[] frames, int fps, int loopCycles)
	{
		Anim anim = new Anim();
		anim.name = name;
		anim.frames = frames;
		anim.fps = fps;
		anim.loopCycles = loopCycles;
		_anims.Add(anim);
	}

	/// <summary>Plays the named animation from its first frame; with dontRestartIfPlaying it keeps going if it is already playing.
	/// An unknown name throws.</summary>
	public void PlayAnim(string name, bool dontRestartIfPlaying)
	{
		Anim anim = _anims.Find(a => a.name == name);
		if (anim == null)
		{
			throw new ArgumentException("Sprite has no animation named \"" + name + "\"");
		}
		if (dontRestartIfPlaying && _playing && _anim == anim)
		{
			return;
		}
		_anim = anim;
		_frame = 0;
		_frameTimer = 0f;
		_cyclesLeft = anim.loopCycles;
		_playing = anim.frames.Length > 0;
		ShowFrame();
	}

	/// <summary>Called when a non-looping animation ends (and again each time one ends).</summary>
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		_animComplete = del;
	}

	internal void StepAnim(float dt)
	{
		// a sprite whose client is gone (destroyed or removed) is not animated
		if (!_playing || _anim.fps <= 0 || client == null)
		{
			return;
		}
		_frameTimer += dt;
		float frameTime = 1f / _anim.fps;
		// a tiny tolerance, so float sums of frame steps do not lose a frame
		while (_frameTimer >= frameTime - 0.0001f)
		{
			_frameTimer -= frameTime;
			if (_frame + 1 < _anim.frames.Length)
			{
				_frame++;
			}
			else if (_cyclesLeft != 0)
			{
				if (_cyclesLeft > 0)
				{
					_cyclesLeft--;
				}
				_frame = 0;
			}
			else
			{
				// the last frame stays shown; the delegate may start another animation
				_playing = false;
				if (_animComplete != null)
				{
					_animComplete();
				}
				return;
			}
			ShowFrame();
		}
	}

	internal void Released()
	{
		client = null;
		hidden = true;
		_playing = false;
	}

	private void ShowFrame()
	{
		if (_anim.frames.Length > 0)
		{
			_lowerLeftUV = _anim.frames[_frame];
		}
	}
}
