// The level objects' prefabs: the other types, with the components, tags, layers and children their
// scripts look up.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds a fresh prefab for the given level object type and returns its root transform, so
	/// each call creates a new asset rather than reusing one.
	/// </summary>
	static Transform MorePrefab(LevelObjectType type)
	{
		switch (type)
		{
			case LevelObjectType.BREAKABLE: return BreakablePrefab().transform;
			case LevelObjectType.HINGE: return HingePrefab().transform;
			case LevelObjectType.FIRE: return FirePrefab().transform;
			case LevelObjectType.KEY: return KeyPrefab().transform;
			case LevelObjectType.CAGE: return CagePrefab().transform;
			case LevelObjectType.LASER: return LaserPrefab().transform;
			case LevelObjectType.PANEL_SWITCH: return PanelSwitchPrefab().transform;
			case LevelObjectType.MOTOR: return MotorPrefab().transform;
			case LevelObjectType.BUBBLE: return BubblePrefab().transform;
			case LevelObjectType.BACKGROUND_OBJECT: return BackgroundObjectPrefab().transform;
		}
		// Any type without a case above lands here and gets null.
		return null;
	}

	/// <summary>
	/// Attribute sets handed to Level&lt;T&gt;. This one is position plus Z rotation, used by the
	/// fire, key, cage, laser and panel switch.
	/// </summary>
	static readonly LevelObjectAttribute[] PlacedAndTurned = { LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.ROTATION_Z };
	/// <summary>
	/// The full set for the breakable body: position, scale, rotation, mass and sprite name.
	/// </summary>
	static readonly LevelObjectAttribute[] SizedBody = { LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.SCALE_X, LevelObjectAttribute.SCALE_Y,
		LevelObjectAttribute.ROTATION_Z, LevelObjectAttribute.MASS, LevelObjectAttribute.SPRITE_NAME };
	/// <summary>
	/// Position plus OTHER, shared by the motor and the bubble boss.
	/// </summary>
	static readonly LevelObjectAttribute[] Configured = { LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.OTHER };

	/// <summary>A child that emits pooled sprite particles (its pool holds the given number).</summary>
	static CachedParticleEmitter Emitter(Transform parent, string name, string spriteName, int slots, bool activeOnStart)
	{
		// The particle prefab is named after the emitter, so "FireEmitter" gives
		// "FireEmitterParticle". It is built anew on each call, even when two emitters share a
		// sprite.
		GameObject particle = Asset(name + "Particle");
		EasySprite sprite = Sprite(particle, spriteName, SpriteLayer.MAIN);
		// Each particle lives 0.2 to 0.4, rises at up to 1 on Y, is scaled 0.3 to 0.5 and fades
		// over 0.2.
		Add<SpriteAlphaFadeCachedParticle>(particle, p =>
		{
			p._sprite = sprite;
			p._minLifeTime = 0.2f;
			p._maxLifeTime = 0.4f;
			p._maxSpeed = new Vector2(0f, 1f);
			p._minScale = 0.3f;
			p._maxScale = 0.5f;
			p._fadeOutTime = 0.2f;
		});
		// The overload in Scenes emits one particle per emission every 0.25, from an ObjectCache
		// holding `slots` copies of the particle.
		return Emitter(parent, name, particle, slots, 1, 0.25f, activeOnStart);
	}

	/// <summary>
	/// Builds a tagged rigid body on a layer, with a default 1 by 1 non-trigger box and a MAIN
	/// sprite. The breakable, key and cage start from it.
	/// </summary>
	static GameObject Body(string name, string spriteName, string tag, int layer)
	{
		GameObject go = Asset(name);
		go.tag = tag;
		go.layer = layer;
		Add<Rigidbody>(go);
		Box(go);
		Sprite(go, spriteName, SpriteLayer.MAIN);
		return go;
	}

	static GameObject BreakablePrefab()
	{
		// Tagged "Block" on the solid layer.
		GameObject go = Body("Breakable", "breakable", "Block", SolidLayer);
		Level<LevelObject>(go, LevelObjectType.BREAKABLE, SizedBody);
		Add<Breakable>(go, b =>
		{
			// Three crack sprite names, plus the sprite and outline colour used for the bandage.
			b._crackSpriteNames = new[] { "crack1", "crack2", "crack3" };
			b._bandageSpriteName = "bandage";
			b._outlineColor = Color.black;
		});
		return go;
	}

	static GameObject HingePrefab()
	{
		GameObject go = Asset("Hinge");
		// Only X and Y are read for a hinge. It has no collider or rigid body.
		Level<LevelObject>(go, LevelObjectType.HINGE, LevelObjectAttribute.X, LevelObjectAttribute.Y);
		// Draw layer 10 for the hinge sprite.
		Sprite(go, "hinge", SpriteLayer.MAIN)._drawLayer = 10;
		return go;
	}

	static GameObject FirePrefab()
	{
		GameObject go = Asset("Fire");
		// Trigger box covering the whole 1 by 1 cell. The sprite starts on its "burn" animation.
		Box(go, 1f, 1f, true);
		Level<LevelObject>(go, LevelObjectType.FIRE, PlacedAndTurned);
		Sprite(go, "fire", SpriteLayer.MAIN, "burn");
		// The child sits 0.25 up, and its 0.8 by 0.5 trigger box is centred on the child. It
		// therefore spans Y 0 to 0.5: the upper half of the parent's box, which spans -0.5 to 0.5.
		GameObject hurt = Obj("Hurt collider", go.transform, 0f, 0.25f);
		Box(hurt, 0.8f, 0.5f, true);
		Add<FireHurtCollider>(hurt);
		// Pool of 3 flame particles, emitting from start; Fire gets this emitter.
		CachedParticleEmitter flames = Emitter(go.transform, "FireEmitter", "fireParticle", 3, true);
		Add<Fire>(go, f => f._fireEmitter = flames);
		return go;
	}

	static GameObject KeyPrefab()
	{
		// A plain body tagged "Key" with no script of its own beyond LevelObject.
		GameObject go = Body("Key", "key", "Key", SolidLayer);
		Level<LevelObject>(go, LevelObjectType.KEY, PlacedAndTurned);
		return go;
	}

	static GameObject CagePrefab()
	{
		GameObject go = Body("Cage", "cage", "Cage", SolidLayer);
		Level<LevelObject>(go, LevelObjectType.CAGE, PlacedAndTurned);
		Add<Cage>(go);
		// The child is named by SpeeachBubble.NameOfTransform, so a lookup by that name finds it.
		Add<SpeeachBubble>(Obj(SpeeachBubble.NameOfTransform, go.transform), s =>
		{
			s._spriteLayer = SpriteLayer.MAIN;
			s._spriteName = "speechBubble";
			s._soundCategory = "damsel_help";
		});
		return go;
	}

	static GameObject LaserPrefab()
	{
		GameObject go = Asset("Laser");
		Box(go, 1f, 1f, true);
		Level<LevelObject>(go, LevelObjectType.LASER, PlacedAndTurned);
		Sprite(go, "laserCannon", SpriteLayer.MAIN);
		// The shared sound player sits on the cannon root, not on the beam.
		Add<PlaysSoundsAdvanced>(go, p => p._shared = true);
		GameObject beam = Obj("Beam", go.transform);
		// The beam child carries the "LaserBeam" tag and a thin 0.2 by 1 trigger box. It starts on
		// the "beam" animation.
		beam.tag = "LaserBeam";
		Box(beam, 0.2f, 1f, true);
		Sprite(beam, "laserBeam", SpriteLayer.MAIN, "beam");
		GameObject burn = Obj("BurnEffect", go.transform);
		// Burn effect sprite drawn on layer 5.
		Sprite(burn, "fireParticle", SpriteLayer.MAIN)._drawLayer = 5;
		Add<Laser>(go, l =>
		{
			l._beam = beam.transform;
			l._burnEffect = burn.transform;
		});
		return go;
	}

	static GameObject PanelSwitchPrefab()
	{
		GameObject go = Asset("PanelSwitch");
		// Half-height trigger box, 1 by 0.5.
		Box(go, 1f, 0.5f, true);
		Level<LevelObject>(go, LevelObjectType.PANEL_SWITCH, PlacedAndTurned);
		Sprite(go, "panelSwitch", SpriteLayer.MAIN);
		// PlaysSounds with the "switches" category is added before PanelSwitch.
		Add<PlaysSounds>(go, p => p._soundCategory = "switches");
		Add<PanelSwitch>(go);
		return go;
	}

	static GameObject MotorPrefab()
	{
		GameObject go = Asset("Motor");
		// Shared looping sound for the motor.
		Add<PlaysSoundsAdvanced>(go, p =>
		{
			p._shared = true;
			p._soundType = PlaysSounds.SoundType.LOOPING;
		});
		// Two child sprites; the indicator's draw layer 11 is one above the motor's 10.
		Sprite(Obj("motorSprite", go.transform), "motor", SpriteLayer.MAIN)._drawLayer = 10;
		Sprite(Obj("motorIndicatorSprite", go.transform), "motorIndicator", SpriteLayer.MAIN)._drawLayer = 11;
		// The level component here is Motor, not LevelObject, read with the Configured attributes.
		Level<Motor>(go, LevelObjectType.MOTOR, Configured);
		return go;
	}

	static GameObject BackgroundObjectPrefab()
	{
		GameObject go = Asset("BackgroundObject");
		// Starts with the "bird" sprite on the BACKGROUND layer. SPRITE_NAME is among its
		// attributes.
		Sprite(go, "bird", SpriteLayer.BACKGROUND);
		// Seven attributes: position, scale, Z rotation, sprite name and OTHER.
		Level<BackgroundObject>(go, LevelObjectType.BACKGROUND_OBJECT, LevelObjectAttribute.X, LevelObjectAttribute.Y, LevelObjectAttribute.SCALE_X,
			LevelObjectAttribute.SCALE_Y, LevelObjectAttribute.ROTATION_Z, LevelObjectAttribute.SPRITE_NAME, LevelObjectAttribute.OTHER);
		return go;
	}

	// ---- the bubble boss, its doctor, its mines and projectiles ----

	static GameObject BubblePart(string name, string tag)
	{
		// Base for the mine and the projectile: a tag, a gravity-free rigid body, a trigger sphere
		// and a sound player.
		GameObject go = Asset(name);
		go.tag = tag;
		Add<Rigidbody>(go, r => r.useGravity = false);
		Add<SphereCollider>(go, c => c.isTrigger = true);
		Add<PlaysSounds>(go);
		return go;
	}

	static void ChildSprite(Transform parent, string name, string spriteName, int drawLayer)
	{
		// Adds a named child with a MAIN sprite at the given draw layer.
		Sprite(Obj(name, parent), spriteName, SpriteLayer.MAIN)._drawLayer = drawLayer;
	}

	static GameObject BubblePrefab()
	{
		GameObject go = Asset("Bubble");
		// Tagged "BubbleBoss". Unlike its mines and projectiles, its sphere collider is not a
		// trigger.
		go.tag = "BubbleBoss";
		Add<Rigidbody>(go, r => r.useGravity = false);
		Add<SphereCollider>(go);
		Add<PlaysSounds>(go, p => p._soundCategory = "bubbleBounce");
		// Whole bubble on draw layer 6 and burst bubble on 7.
		ChildSprite(go.transform, "WholeBubble", "bubble", 6);
		ChildSprite(go.transform, "BurstBubble", "bubbleBurst", 7);
		// Pool of 4 smear particles, not emitting at start. The emitter is not kept in a variable;
		// it is only parented under the bubble.
		Emitter(go.transform, "SmearParticleSystem", "gumSmear", 4, false);
		// Push sounds come from their own child, apart from the bounce sounds on the root.
		Add<PlaysSounds>(Obj("PushSounds", go.transform), p => p._soundCategory = "push");
		GameObject doctor = Obj("Doctor", go.transform);
		Sprite(doctor, "drBubble", SpriteLayer.MAIN)._drawLayer = 5;
		Add<PlaysSoundsAdvanced>(doctor);
		// A fixed looping clip played from start: no random pick from the category.
		Add<PlaysSounds>(doctor, p =>
		{
			p._soundCategory = "drBubble";
			p._fetchRandomSoundFromCat = false;
			p._fixedAudioName = "helicopterLoop";
			p._soundIsLooping = true;
			p._playOnStart = true;
			p._soundType = PlaysSounds.SoundType.LOOPING;
		});
		// Escape and hover settings for the doctor; the component is kept to hand to Bubble.
		DoctorInBubble dr = Add<DoctorInBubble>(doctor, d =>
		{
			d._startEscapeVelocity = 1f;
			d._hoverHeight = 0.1f;
			d._hoverTimeScale = 0.5f;
			d._pauseBeforeEscape = 2f;
		});
		// Each bubble prefab builds its own mine and projectile prefabs and stores them in its
		// fields.
		GameObject mine = MinePrefab(), projectile = ProjectilePrefab();
		// Level<Bubble> returns the component, so its fields are set after it is added rather than
		// in a lambda.
		Bubble bubble = Level<Bubble>(go, LevelObjectType.BUBBLE, Configured);
		bubble._doctor = dr;
		bubble._wallCorrectionForce = 1f;
		bubble._isAffectedByGravity = true;
		bubble._gravityPower = 0.2f;
		bubble._minePrefab = mine;
		bubble._projectilePrefab = projectile;
		return go;
	}

	static GameObject MinePrefab()
	{
		// Three child sprites on draw layers 6, 7 and 8, and a pool of 3 smear particles that is
		// off at start.
		GameObject go = BubblePart("BubbleMine", "BubbleMine");
		ChildSprite(go.transform, "GumSprite", "gum", 6);
		ChildSprite(go.transform, "MineBubbleSprite", "mineBubble", 7);
		ChildSprite(go.transform, "BurstSprite", "mineBurst", 8);
		Emitter(go.transform, "SmearParticleSystem", "gumSmear", 3, false);
		// Uses the BUBBLE type with no attributes.
		Level<BubbleMine>(go, LevelObjectType.BUBBLE);
		return go;
	}

	static GameObject ProjectilePrefab()
	{
		// Same gum base as the mine. Of its four emitters, only FireEmitter is active at start;
		// the hit and smear emitters wait.
		GameObject go = BubblePart("BubbleProjectile", "BubbleProjectile");
		ChildSprite(go.transform, "GumSprite", "gum", 6);
		ChildSprite(go.transform, "SmokeSprite", "smoke", 7);
		Emitter(go.transform, "FireEmitter", "fireParticle", 2, true);
		Emitter(go.transform, "HitFireEmitter", "fireParticle", 2, false);
		Emitter(go.transform, "HitSmokeEmitter", "smokeParticle", 2, false);
		Emitter(go.transform, "SmearParticleSystem", "gumSmear", 3, false);
		// Uses the BUBBLE type with no attributes, like the mine.
		Level<BubbleProjectile>(go, LevelObjectType.BUBBLE);
		return go;
	}
}
