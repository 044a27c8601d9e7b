/*
 * Gives a physics block a skinned face: it builds face, hair and optional pupil sprites from a
 * Skin value, draws an outline, and switches face animations and a looping scream as the rigidbody
 * starts and stops moving. Start puts the body to sleep and builds the outline. If a skin is set,
 * Start then calls chooseSkin, which fills a list of Attribute records that setupSkin turns into
 * sized, offset sprites. FixedUpdate compares each velocity axis with _fallSpeed to toggle
 * _isFalling, and LateUpdate fades the scream while not falling. Kill messages subscribed in Awake
 * end the looping sound, and OnDestroy removes the sprites, the outline and the listeners.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticlesOnCollision))]
[RequireComponent(typeof(PlaysSoundsAdvanced))]

public class BlockFace : AttributeSpriteNameStorer {

    /// <summary>
    /// Member names must match the strings given to setAttribute_ATTRIBUTE_SPRITE_NAME, which
    /// parses them with Enum.Parse; NONE makes Start disable the component.
    /// </summary>
    public enum Skin {
        NONE,
        STACHE,
		MR_PATCH,
		TWITCH
	}
    
    /// <summary>
    /// Chooses which edge of the block's local box setupSkin aligns a sprite to; CENTER falls to
    /// the default case and gets no base offset.
    /// </summary>
    public enum Placement {
        TOP,
        CENTER,
        LEFT,
		TOP_RIGHT
    }
    
    /// <summary>
    /// When true, MR_PATCH also gets a pupil sprite, and LateUpdate and LookAt move and show it.
    /// </summary>
    public bool DBG_PUPILS = false;
    
    public Skin _skin;
    /// <summary>
    /// Per-axis speed threshold: the block counts as falling once either |vx| or |vy| exceeds it.
    /// </summary>
    public float _fallSpeed;
    public Transform _pupilTransformPrefab; // used too, in code
    
    /// <summary>
    /// One sprite's recipe, consumed in list order by setupSkin.
    /// </summary>
    internal class Attribute {
        public string _spriteName;
        public Placement _placement;
        /// <summary>
        /// Fraction of the sprite's own size added to its offset; when _useSpriteHeight is false it
        /// also shrinks the sprite.
        /// </summary>
        public Vector2 _relativeOffset;
        /// <summary>
        /// True keeps the sprite's native world size, divided by the block's scale so the block's
        /// transform does not stretch it.
        /// </summary>
        public bool _useSpriteHeight;
        /// <summary>
        /// Marks the sprite that becomes _faceSprite and receives the scared, idle and variation
        /// animations.
        /// </summary>
        public bool _isAnimatedFace;
        /// <summary>
        /// The sprite is attached to a separate child instantiated from _pupilTransformPrefab
        /// instead of to the block.
        /// </summary>
        public bool _isPupils;
        
        public Attribute(string spriteName, Placement placement = Placement.CENTER,
		                 Vector2 relativeOffset = new Vector2(), bool useSpriteHeight = false, bool isAnimatedFace = false, bool isPupils = false) {
            _spriteName = spriteName;
            _placement = placement;
            _relativeOffset = relativeOffset;
            _useSpriteHeight = useSpriteHeight;
            _isAnimatedFace = isAnimatedFace;
			_isPupils = isPupils;
        }
    }
    
    /// <summary>
    /// Both offsets are overwritten by chooseSkin for each skin.
    /// </summary>
    private Vector2 _faceRelOffset = Vector2.zero;
    private Vector2 _hairRelOffset = Vector2.up;
    
    private const float MinFallDistBeforeScream = 2.23456f; // magic number, yes
    /// <summary>
    /// Messenger keys; Awake and OnDestroy must add and remove listeners under the same strings.
    /// </summary>
    private const string DAMSEL_KILLED_EVENT = "DAMSEL_KILLED_EVENT";
	private const string PLAYER_KILLED = "KILLED_BY_FIRE";
    
    public EasySprite _base;
    
    private Sprite[] _sprites;
    private Sprite _faceSprite;
    private Rigidbody _rigidbody;
	

    /// <summary>
    /// Written by FixedUpdate and read by LateUpdate.
    /// </summary>
    private bool _isFalling;

    /// <summary>
    /// Counts down idle time until the next "variation" animation; it starts at 0, so the first
    /// idle physics step plays one at once.
    /// </summary>
    private float _timer;

    private Transform _pupilTransform;
    /// <summary>
    /// Rest position of the pupils in block-local space, set only by the MR_PATCH skin.
    /// </summary>
    private Vector2 _pupilOffset;
    private Sprite _pupilSprite;
    
	public PlaysSoundsAdvanced _soundPlayer;

    /// <summary>
    /// Static, so all blocks share one rotation through the scream names.
    /// </summary>
    private static int _currentScreamSound = 0;
    private static string[] _screamSoundNames = new string[] { "01", "02", "03" };    
	
	public Color _outlineColor;
	private BlockOutline _outline;
	private Vector3 _lastStablePos = Vector3.zero;
    
    /// <summary>
    /// Increments before reading, so the first call returns index 1, then 2, then 0, and so on.
    /// </summary>
    private static string GetCurrentScreamSoundName() {
        _currentScreamSound++;
        _currentScreamSound %= _screamSoundNames.Length;
        return _screamSoundNames[_currentScreamSound];
    }
    
    /// <summary>
    /// Zeroing sleepVelocity and velocity and then calling Sleep makes every block start at rest.
    /// </summary>
    public void Start() {
        _rigidbody = rigidbody;
        _rigidbody.sleepVelocity = 0f;
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.Sleep();
        
        _isFalling = false;
		
		// The outline is built before the skin check, so blocks with skin NONE still get one.
		Outline ();
		
		if (_skin.Equals(Skin.NONE)) {
			enabled = false;
			return;
		}
    
        chooseSkin();
		
		// Seeds the point LookAt measures movement from.
		_lastStablePos = transform.position;
    }
	
	public void Awake() {
		// These subscriptions are paired with the removals in OnDestroy.
		Messenger<Damsel>.AddListener(DAMSEL_KILLED_EVENT, onDamselKilled);
        Messenger.AddListener(PLAYER_KILLED, onPlayerKilled);
	}
	
	private void Outline() {
		// Edge thickness before BlockOutline divides it by the block's scale.
		float size = 0.05f;
		_outline = new BlockOutline(size, gameObject, _outlineColor);
	}
	
	private void onDamselKilled(Damsel damsel) {
		if (_soundPlayer != null) {
			_soundPlayer.EndLooping();
		}
	}
	
    private void onPlayerKilled() {
        if (_soundPlayer != null) {
            _soundPlayer.EndLooping();
        }
    }
    /// <summary>
    /// An unknown name falls back to NONE but is still stored raw; for example, "TWITCH" gives
    /// Skin.TWITCH. Enum.IsDefined matches case exactly.
    /// </summary>
    public override void setAttribute_ATTRIBUTE_SPRITE_NAME(string name) {
        Skin skin = Skin.NONE;
        if (System.Enum.IsDefined(typeof(Skin), name)) {
            skin = (Skin) System.Enum.Parse( typeof(Skin), name );
        }
        _skin = skin;
        _attributeSpriteName = name;
    }
    
    public override string getAttributeSpriteName() {
        // Returns the enum name, not the stored raw string, so an unknown name reads back as
        // "NONE".
        return System.Enum.GetName(typeof(Skin), _skin);
    }
    
    public override string getSpriteName() {
        return _base.getSpriteName();
    }
	
	public void OnDestroy() {
        // Each sprite is removed from its own manager; null entries are skipped.
        if (_sprites != null && _sprites.Length > 0) {
            for (int i = 0; i < _sprites.Length; i++) {
                Sprite s = _sprites[i];
                if (s != null) {
                    s.manager.RemoveSprite(s);
                }
            }
        }
		
		if (_outline != null) {
			_outline.Destroy();
		}
		
		Messenger<Damsel>.RemoveListener(DAMSEL_KILLED_EVENT, onDamselKilled);
        Messenger.RemoveListener(PLAYER_KILLED, onPlayerKilled);
    }
    
    public void LateUpdate() {
        // Runs every frame while not falling, until the fade stops the source.
        if (!_isFalling && _soundPlayer.isPlaying) {
            UpdateStopScreaming();
        }
        
        if (DBG_PUPILS == true) {
            if (!_isFalling) {
                _pupilSprite.hidden = true;
                _pupilTransform.gameObject.SetActiveRecursively(false);
                _lastStablePos = gameObject.transform.position;
            } else {
                _pupilSprite.hidden = false;
                _pupilTransform.gameObject.SetActiveRecursively(true);
                LookAt(_lastStablePos);
                
            }
        }
    }
    
    private void UpdateStopScreaming() {
        float dt = RealTime.deltaTime;
        // Volume drops by 4 per second, so a fade from 1 lasts 0.25 s, while pitch sinks by 0.5
        // per second; FixedUpdate restores both if falling resumes mid-fade.
        _soundPlayer._audioSource.volume -= dt * 4;
        if (_soundPlayer._audioSource.volume <= 0) {
            _soundPlayer._audioSource.Stop();
        } else {
            _soundPlayer._audioSource.pitch -= dt * 0.5f;
        }
    }
    
    /// <summary>
    /// Two-state machine driven by velocity: entering the falling state plays "scared" and the
    /// scream, and leaving it plays "idle".
    /// </summary>
    public void FixedUpdate () {
        if (_rigidbody == null) {
            _isFalling = false;
            return;
        }
    
        if (!_isFalling) {
            if (Mathf.Abs(_rigidbody.velocity.x) > _fallSpeed
            || Mathf.Abs(_rigidbody.velocity.y) > _fallSpeed) {
                _faceSprite.PlayAnim ("scared", false);
                // A fade still in progress is revived with a fresh random pitch and the configured
                // volume instead of starting a new clip.
                if (_soundPlayer.isPlaying) {
                    _soundPlayer._audioSource.pitch = Random.Range(_soundPlayer._pitchRandomRangeMin, _soundPlayer._pitchRandomRangeMax);
                    _soundPlayer._audioSource.volume = _soundPlayer._useVolume;
                }
                else {
                    _soundPlayer.PlaySound(GetCurrentScreamSoundName(), "block_scream", true, false);
                }
                _isFalling = true;
            }
            else {
                _timer -= Time.deltaTime;
                if (_timer <= 0f) {
                    if (_faceSprite != null) { _faceSprite.PlayAnim ("variation", false); }
                    // The next idle variation comes 3 to 6 seconds later.
                    _timer = 3f + Random.value * 3f;
                }
            }
        } else {
            // Restarts the scream if it ended while the block keeps falling.
            if (!_soundPlayer.isPlaying) {
                _soundPlayer.PlaySound(GetCurrentScreamSoundName(), "block_scream", true, false);
            }
            
            // Leaving the falling state needs both axes back within the threshold.
            if (Mathf.Abs(_rigidbody.velocity.x) <= _fallSpeed
            && Mathf.Abs(_rigidbody.velocity.y) <= _fallSpeed) {
                _faceSprite.PlayAnim ("idle", false);
                _isFalling = false;                
            }
        }
	}
    
    /// <summary>
    /// Pushes the pupils 0.1 units away from pos. For example, a block dropping straight below its
    /// last stable position gets dir pointing down, so the pupils sit at _pupilOffset + (0, -0.1).
    /// Movement under 0.1 units, or an angle within 0.1 degrees of +x, leaves them at rest.
    /// </summary>
    private void LookAt(Vector3 pos) {
        if (DBG_PUPILS == true) {
            GameObject pupils = _pupilTransform.gameObject;
            if (pupils != null) {
                float scale = 0.1f;
                if ( Mathf.Abs(Vector3.Distance(transform.position, _lastStablePos)) < 0.1f) {
                    scale = 0f;
                }
                
                Vector2 thisPos = transform.position.XY() + _pupilOffset;
                Vector2 dir = (pos.XY() - thisPos).normalized;
                dir = -dir;
                
                float angle = Mathf.Atan2(dir.y, dir.x);
                angle = angle * Mathf.Rad2Deg;
                if (Mathf.Abs(angle) < 0.1f) {
                    scale = 0f;
                }
                
                Vector2 pupilOffsetScaled = dir * scale;
                pupils.transform.localPosition = new Vector3 (_pupilOffset.x + pupilOffsetScaled.x,
                                                              _pupilOffset.y + pupilOffsetScaled.y,
                                                              -1);
            }
        }
    }
    
    /// <summary>
    /// Builds one sprite per attribute, in order, into a _sprites array sized to the list.
    /// </summary>
    private void setupSkin(ArrayList attributes) {
        Transform thisTransform = transform;
        _sprites = new Sprite[attributes.Count];
        
        int spritesCt = 0;
        foreach(Attribute attr in attributes) {
            GameObject spriteObject = gameObject;
            if (attr._isPupils == true) {
                _pupilTransform = Instantiate(_pupilTransformPrefab, transform.position, Quaternion.identity) as Transform;
                // Parenting keeps the pupil child moving with the block.
                _pupilTransform.parent = transform;
                spriteObject = _pupilTransform.gameObject;
            }
            
            Sprite skinSprite = SpriteLoader.addSprite(attr._spriteName, spriteObject, true, 1, 1, (int)SpriteLayer.MAIN, false, 0);
			if (attr._isPupils == true) {
			    _pupilSprite = skinSprite;
			}
            
            // Layer 4 draws above the outline's layer 3.
            skinSprite.drawLayer = 4; // draw tophat etc in front
            
            _sprites[spritesCt++] = skinSprite;
            
            if (attr._useSpriteHeight) {
                Vector2 size = SpriteLoader.getSpriteSizeInWorldUnits(attr._spriteName);
                // Converts world size to local: a sprite 0.5 world units wide on a block with x
                // scale 2 becomes 0.25 local, which renders at 0.5.
                size.x = size.x / transform.localScale.x;
                size.y = size.y / transform.localScale.y;
                skinSprite.SetSizeXY(size.x, size.y);
            } else {
                // scale it to fit inside object perfectly
                float boxScale = thisTransform.localScale.x / thisTransform.localScale.y * skinSprite.height;
                
                // calculate largest scale skin can be
                float boxOuterScale = skinSprite.width * (1f + Mathf.Abs(attr._relativeOffset.x) * 2);
                // Pads each dimension by twice its offset fraction. With width 1, boxScale 1 and
                // offset (0, -0.1), outer is 1 and inner is 1.2.
                float boxInnerScale = boxScale * (1f + Mathf.Abs(attr._relativeOffset.y) * 2);
                
                // The reciprocal of the larger padded dimension makes it fit 1; in the example,
                // maxScale is about 0.833.
                float maxScale = 1;
                if (boxOuterScale >= boxInnerScale) {
                    maxScale = 1f / boxOuterScale;
                } else {
                    maxScale = 1f / boxInnerScale;
                }
                
                // The visible size shrinks by the offsets; in the example, 1 × 0.8 scaled by 0.833
                // gives about 0.833 × 0.667.
                float scaledWidth = skinSprite.width * (1f - Mathf.Abs(attr._relativeOffset.x) * 2);
                float scaledHeight = boxScale * (1f - Mathf.Abs(attr._relativeOffset.y) * 2);
                
                skinSprite.SetSizeXY(scaledWidth * maxScale, scaledHeight * maxScale);
            }
            
            
            // Uses the already resized sprite dimensions.
            float distX = attr._relativeOffset.x * skinSprite.width;
            float distY = attr._relativeOffset.y * skinSprite.height;
            
            float offsetX = 0;
            float offsetY = 0;
            // The local box spans -0.5 to 0.5. With LEFT and a width of 0.6, offsetX is -0.2, so
            // the sprite covers -0.5 to 0.1.
            switch (attr._placement) {
            case Placement.LEFT:
                offsetX = -0.5f + skinSprite.width * 0.5f;
                break;
 			case Placement.TOP_RIGHT:
                offsetX = 0.5f - skinSprite.width * 0.5f;
			    offsetY = 0.5f - skinSprite.height * 0.5f;
                break;
            case Placement.TOP:
			    offsetY = 0.5f - skinSprite.height * 0.5f;
                break;
            default: break;
            }      
            
            skinSprite.SetOffset(new Vector3(offsetX + distX, offsetY + distY));
            
            // Each shown skin flags exactly one face sprite.
            if (attr._isAnimatedFace) {
                _faceSprite = skinSprite;
                _faceSprite.SetAnimCompleteDelegate(onAnimationComplete);
            }
        } 
    }
    
    /// <summary>
    /// Each skin sets its offsets and queues its sprites; setupSkin then creates them.
    /// </summary>
    private void chooseSkin() {
        ArrayList attributes = new ArrayList();
    
        switch (_skin) {
        case Skin.STACHE:
			_faceRelOffset = new Vector2(0f, -0.1f);
			_hairRelOffset = new Vector2(0f,  0.15f);
            attributes.Add(new Attribute ("stacheFace", Placement.CENTER, _faceRelOffset, false, true, false));
            attributes.Add(new Attribute ("stacheHair", Placement.TOP, _hairRelOffset, false, false, false));
            break;
        case Skin.MR_PATCH:
			_faceRelOffset = new Vector2(-0.27f,  -0.1f);
			_hairRelOffset = new Vector2( 0.15f,  0.14f);
			_pupilOffset   = new Vector2( 0.1f,  -0.1f);
            attributes.Add(new Attribute ("mrPatchFace", Placement.LEFT, _faceRelOffset, true, true, false));
            attributes.Add(new Attribute ("mrPatchHair", Placement.TOP_RIGHT, _hairRelOffset, true, false, false));
            // Without the debug flag no pupil child exists and _pupilTransform stays null.
            if (DBG_PUPILS == true) {
                attributes.Add(new Attribute ("mrPatchEye", Placement.LEFT, _pupilOffset, true, false, true));
            }
			break;
		case Skin.TWITCH:
			_faceRelOffset = new Vector2( 0f, -0.2f);
			_hairRelOffset = new Vector2( 0f,  0f);
            attributes.Add(new Attribute ("drTwitchFace", Placement.CENTER, _faceRelOffset, false, true, false));
            attributes.Add(new Attribute ("drTwitchHair", Placement.TOP, _hairRelOffset, true, false, false));
			break;
        }

        setupSkin(attributes);
    }
	
	private void onAnimationComplete() {
		// Any face animation that finishes returns the face to idle.
		_faceSprite.PlayAnim ("idle", false);
	}
}
