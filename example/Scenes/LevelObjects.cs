// The level objects' prefabs: the basic types every level holds.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Covers the seven types that BasicPrefab builds. Every other type returns null, so the caller
	/// turns to MorePrefab.
	/// </summary>
	static Transform BasicPrefab(LevelObjectType type)
	{
		switch (type)
		{
			case LevelObjectType.BLOCK:
				return BlockPrefab();
			case LevelObjectType.SOLID:
				return SolidPrefab();
			case LevelObjectType.TREASURE:
				return TreasurePrefab();
			case LevelObjectType.PLAYER:
				return PlayerPrefab();
			case LevelObjectType.DAMSEL:
				return DamselPrefab();
			case LevelObjectType.LEVEL_COLLISION_GRAPHICS:
				return LevelGraphicsPrefab();
			case LevelObjectType.WALLPAPER:
				return WallpaperPrefab();
		}
		return null;
	}

	/// <summary>The LevelObject part: its type and the attributes the level XML holds for it.</summary>
	static T Level<T>(GameObject go, LevelObjectType type, params LevelObjectAttribute[] attributes) where T : LevelObject
	{
		return Add<T>(go, l =>
		{
			l._type = type;
			l._attributes = attributes;
		});
	}

	/// <summary>
	/// Position only. Sized adds the two scales.
	/// </summary>
	static readonly LevelObjectAttribute[] Placed = { LevelObjectAttribute.X, LevelObjectAttribute.Y };
	static readonly LevelObjectAttribute[] Sized = { LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.SCALE_X, LevelObjectAttribute.SCALE_Y };

	static Transform BlockPrefab()
	{
		GameObject go = Asset("Block");
		go.tag = "Block";
		go.layer = SolidLayer;
		// Blocks take the most attributes of these prefabs: eight, adding mass, rotation and two
		// sprite names to position and scale.
		Level<LevelObject>(go, LevelObjectType.BLOCK, LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.SCALE_X, LevelObjectAttribute.SCALE_Y,
			LevelObjectAttribute.MASS, LevelObjectAttribute.SPRITE_NAME, LevelObjectAttribute.ROTATION_Z, LevelObjectAttribute.ATTRIBUTE_SPRITE_NAME);
		// A Rigidbody makes blocks move under physics; solids get none.
		Add<Rigidbody>(go);
		Box(go);
		EasySprite sprite = Sprite(go, "squareBlock", SpriteLayer.MAIN);
		PlaysSoundsAdvanced sound = Add<PlaysSoundsAdvanced>(go, s => s._useRandomPitch = true);
		Add<ParticlesOnCollision>(go, p =>
		{
			p._particleSystemType = ParticleSystemType.DUST;
			p._triggeringForce = 5f;
		});
		Add<BlockFace>(go, b =>
		{
			b._base = sprite;
			b._soundPlayer = sound;
			b._fallSpeed = 1f;
			b._outlineColor = Color.black;
		});
		return go.transform;
	}

	static Transform SolidPrefab()
	{
		GameObject go = Asset("Solid");
		go.tag = "Solid";
		go.layer = SolidLayer;
		// Only a box and a mesh renderer, with no Rigidbody, so a solid stays where the level
		// places it.
		Level<LevelObject>(go, LevelObjectType.SOLID, Sized);
		Box(go);
		Add<MeshRenderer>(go);
		return go.transform;
	}

	static Transform TreasurePrefab()
	{
		GameObject go = Asset("Treasure");
		// The root is the physical body on the collectable layer. Its child "Pickup", tagged
		// Treasure, holds the flagged box, the sprite and the Treasure script.
		go.layer = CollectableLayer;
		Level<LevelObject>(go, LevelObjectType.TREASURE, Placed);
		Add<Rigidbody>(go);
		Box(go, 0.5f, 0.5f);
		GameObject pickup = Obj("Pickup", go.transform);
		pickup.tag = "Treasure";
		Box(pickup, 0.5f, 0.5f, true);
		EasySprite sprite = Sprite(pickup, "treasure", SpriteLayer.MAIN);
		sprite._initSpriteAtStart = false;
		sprite._drawLayer = 5;
		Add<PlaysSoundsAdvanced>(pickup);
		Treasure treasure = Add<Treasure>(pickup, t =>
		{
			t._sprite = sprite;
			// Three sprite names, each paired by index with a y offset (all zero).
			t._spriteNames = new[] { "treasure1", "treasure2", "treasure3" };
			t._spriteYOffset = new[] { 0f, 0f, 0f };
			t._hurtVelocity = 5f;
		});
		// The root's collider script is linked to the child's Treasure, so the two halves stay
		// connected.
		Add<TreasureCollider>(go, c => c._treasure = treasure);
		return go.transform;
	}

	static Transform PlayerPrefab()
	{
		GameObject go = Asset("Player");
		go.tag = "Player";
		go.layer = PlayerLayer;
		Level<LevelObject>(go, LevelObjectType.PLAYER, Placed);
		Add<Rigidbody>(go);
		Box(go, 0.8f, 0.8f);
		GameObject look = Obj("Sprite", go.transform);
		// The sprite sits on a child, "Sprite", and is handed to JumpPlayer through _easySprite.
		EasySprite sprite = Sprite(look, "player", SpriteLayer.MAIN, "idle");
		sprite._drawLayer = 10;
		Add<PlaysSoundsAdvanced>(go, s => s._useRandomPitch = true);
		TrailRenderer trail = Add<TrailRenderer>(go, t => t.time = 0.3f);
		Add<JumpPlayer>(go, p =>
		{
			p._easySprite = sprite;
			p._trailRenderer = trail;
			p._jumpForce = 12f;
			p._stillVelocity = 0.1f;
			p._slowFlyingVelocity = 1f;
			p._inboundAngleRange = 10f;
		});
		return go.transform;
	}

	static Transform DamselPrefab()
	{
		GameObject go = Asset("Damsel");
		go.tag = "Damsel";
		Level<LevelObject>(go, LevelObjectType.DAMSEL, Placed);
		// A flagged box with no Rigidbody, so damsels do not move under physics.
		Box(go, 0.8f, 0.8f, true);
		EasySprite sprite = Sprite(go, "damsel1", SpriteLayer.MAIN);
		sprite._initSpriteAtStart = false;
		sprite._drawLayer = 8;
		Add<PlaysSoundsAdvanced>(go);
		Add<Damsel>(go, d => d._damselSprites = new[] { "damsel1", "damsel2", "damsel3", "damsel4" });
		// The bubble's child object takes its name from SpeeachBubble.NameOfTransform.
		Add<SpeeachBubble>(Obj(SpeeachBubble.NameOfTransform, go.transform), b =>
		{
			b._spriteName = "speechBubble";
			b._spriteLayer = SpriteLayer.MAIN;
			b._soundCategory = "damsel_help";
		});
		return go.transform;
	}

	static Transform LevelGraphicsPrefab()
	{
		GameObject go = Asset("LevelGraphics");
		// No collider, sprite or Rigidbody: only position, OTHER, a fixed upper left corner and an
		// empty help screen name.
		LevelGraphics graphics = Level<LevelGraphics>(go, LevelObjectType.LEVEL_COLLISION_GRAPHICS, LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.OTHER);
		graphics._upperLeftPosition = new Vector2(-6f, 4.5f);
		graphics._helpScreen = "";
		return go.transform;
	}

	static Transform WallpaperPrefab()
	{
		GameObject go = Asset("Wallpaper");
		// TiledSprite is added before the Wallpaper LevelObject. The background sprite name is set
		// on the component that Level returns.
		Add<TiledSprite>(go, t =>
		{
			t._spriteLayer = SpriteLayer.BACKGROUND;
			t._drawLayer = -90;
		});
		Level<Wallpaper>(go, LevelObjectType.WALLPAPER, LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.SCALE_X, LevelObjectAttribute.SCALE_Y,
			LevelObjectAttribute.SPRITE_NAME, LevelObjectAttribute.OTHER)._backgroundSpriteName = "wallpaperBack";
		return go.transform;
	}
}
