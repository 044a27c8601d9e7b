/*
 * Runs a captive damsel who is rescued by the player or crushed by blocks and keys, and whose
 * attached treasure shares her fate. Sprite variants are handed out round-robin through a static
 * counter shared by every damsel and by cages that release one. While she is neither dead nor
 * collected, LateUpdate pops her speech bubble at a random spot above her head from time to time.
 * Rescue and death both set _isDeadOrCollected, disable colliders and hide the bubble, and the
 * trigger handler checks that flag first, so only one of them takes effect.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PlaysSoundsAdvanced))]
[RequireComponent(typeof(EasySprite))]
public class Damsel : MonoBehaviour
{
	// How many diff sprites
	public static int _numberOfDamselSprites = 4;

	/// <summary>
	/// Awake copies this array's length into the shared sprite count, so the last damsel to wake
	/// sets the count for all of them.
	/// </summary>
	public string[] _damselSprites; 
	/// <summary>
	/// This index is static and shared, so consecutive spawns cycle through the variants.
	/// </summary>
	private static int _damselSpriteIndex;
	private int _spriteIndex;
	private EasySprite _sprite;
	private bool _isDeadOrCollected;
	private List<Treasure> _attachedTreasures;

	private CachedParticleEmitter _crushedEffect; 
	private CachedParticleEmitter _crushedSplashEffect; 

	private PlaysSoundsAdvanced _playsSoundsScript;

	// Timing
	private const float _callForHelpMinTime = 5.0f;
	private const float _callForHelpMaxTime = 10.0f;

	// Calling For Help
	private SpeeachBubble _speechBubble;
	private float _callForHelpTimer = 0.0f;
	private float _callForHelpTime = _callForHelpMinTime;
	private const int chanceToCallForHelp = 60;


	public static int GetDamselIndex()
	{
		int retVal = _damselSpriteIndex;
		// Returns the current index and advances it modulo the count; with 4 sprites, successive
		// calls give 0, 1, 2, 3, 0.
		_damselSpriteIndex = (_damselSpriteIndex + 1) % _numberOfDamselSprites;

		return retVal;
	}

	public void Awake()
	{
		_attachedTreasures = new List<Treasure>();
		_numberOfDamselSprites = _damselSprites.Length;
	}
	
	public void Start()
	{
		// Init sprite
		_sprite = GetComponent<EasySprite>();

		// Alternate damsel sprites
		_spriteIndex = GetDamselIndex();
		// The index picked here is kept so that a rescue reports the same variant.
		_sprite.initSprite(_damselSprites[_spriteIndex]);
		_sprite.playAnim("idle");
		
		// setup Crushed/Splash emitter
		_crushedEffect = ParticleSystemManager.getEmitter(ParticleSystemType.DAMSEL_CRUSHED);
		_crushedSplashEffect = ParticleSystemManager.getEmitter(ParticleSystemType.DAMSEL_SPLASH);

		// Setup sound
		_playsSoundsScript = GetComponent<PlaysSoundsAdvanced>();

		if(_playsSoundsScript == null)
		{
			Debug.LogWarning("Damsel failed to find it's PlaysSoundAdvanced-script !");
		}

		// FindChild for SpeeachBubble
		Transform speechBubble_T = transform.FindChild(SpeeachBubble.NameOfTransform);
		if(speechBubble_T == null)
		{
			Debug.LogError("Damsel failed to find it's speechBubble child !");
		}
		else
		{
			_speechBubble = speechBubble_T.gameObject.GetComponent<SpeeachBubble>();
			if(_speechBubble == null)
			{
				Debug.LogError("Damsel failed to find it's speechBubble child !");
			}
			else
			{
				if(_playsSoundsScript != null)
				{
					// The speech bubble plays through the same audio source as the damsel's sound
					// component.
					_speechBubble.AudioSrc = _playsSoundsScript._audioSource;
				}
			}
		}

		_speechBubble.Hide();

		// Randomize what seconds it calls on:
		var randSeed = Random.seed;
		// Saves and restores the global random seed around this draw, so other users of Random
		// resume their own sequence. The first wait is 1 plus a value from 5 to 10, which gives 6
		// to 11 seconds.
		Random.seed = (int)(Time.deltaTime);
		_callForHelpTime = 1 + Random.Range(_callForHelpMinTime, _callForHelpMaxTime);
		Random.seed = randSeed;
	}

	public void LateUpdate()
	{
		TryCallForHelp();
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// Once she is dead or collected, later triggers are ignored.
		if (_isDeadOrCollected == false)
		{
			// Free the damsel by hitting hook
			if (other.gameObject.CompareTag("Player"))
			{
				rescued();
			}
			else if (other.gameObject.CompareTag("Block")
				|| other.gameObject.CompareTag("Key"))
			{
				// The velocity converts to Vector2 by dropping z, and it sets the splash's
				// orientation.
				killed(other.rigidbody.velocity);
			}
		}
	}
	
	/// <summary>
	/// Treasure can only attach while she is alive and not yet collected; the false return tells
	/// the caller the attachment was refused.
	/// </summary>
	public bool attachTreasure(Treasure treasure)
	{
		if (_isDeadOrCollected)
		{
			return false;
		}
		
		_attachedTreasures.Add(treasure);
		return true;
	}

	private void rescued()
	{
		// Attached treasures count as collected along with her, and the list is emptied so they
		// are not handled again.
		foreach(Treasure t in _attachedTreasures)
		{
			t.collected();
		}
		_attachedTreasures.Clear();
		
		// Hide sprite
		_sprite.enabled = false;
		
		// Show damsel
		Messenger<Vector3, int>.Broadcast("DAMSEL_COLLECTED_EVENT", this.transform.position, this._spriteIndex);

		DisableAllColliders();

		if(_speechBubble.enabled == true)
		{
			_speechBubble.Hide();
		}

		_isDeadOrCollected = true;
	}

	private void killed(Vector2 hitDirection)
	{
		// The splash is rotated to the angle of the hit velocity; a block falling at (0,-5) gives
		// -90 degrees.
		Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hitDirection.y, hitDirection.x) * Mathf.Rad2Deg);
		_crushedSplashEffect.emit(base.transform.position, rotation);

		// Kill treasure to
		_attachedTreasures.ForEach(t => {t.destroy();});

		//Make damsel dead
		_crushedEffect.emit(base.transform.position);

		_sprite.playAnim("crushed");

		_isDeadOrCollected = true;
		// Listeners receive the damsel herself, whereas a rescue broadcasts her position and
		// sprite index.
		Messenger<Damsel>.Broadcast("DAMSEL_KILLED_EVENT", this);
		DisableAllColliders();

		if(_speechBubble.enabled == true)
		{
			_speechBubble.Hide();
		}

		// Adds 1 to the tracked crush count on the social service.
		PiecesSocial.Instance.UpdateAndReport("grp.crush100damsels", 1.0, false);

		if(_playsSoundsScript)
		{
			_playsSoundsScript.PlayHookedRandomSound(true, 
			                                         PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD, 
			                                         FreedOrKilled_SoundComplete, 
			                                         "damsel_crushed", 
			                                         true, 
			                                         1.0f);
		}
	}

	void FreedOrKilled_SoundComplete()
	{

	}


	/// <summary>
	/// Turns off colliders on this object, its parent and all its children, so nothing triggers her
	/// again and treasure carried on the parent stops colliding.
	/// </summary>
	private void DisableAllColliders()
	{
		// Disable our collider
		Collider collider;
		collider = gameObject.GetComponent<Collider>();
		if (collider != null)
		{
			// Remove collision
			collider.enabled = false;
		}
		
		// Disable collider on parent (kill any treasure moving with us)
		if (gameObject.transform.parent != null)
		{
			collider = gameObject.transform.parent.GetComponent<Collider>();
			if (collider != null)
			{
				// Remove collision
				collider.enabled = false;
			} 
		}
		
		// Remove collision from all children
		var colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (var c in colliders)
			if (c != null)
				c.enabled = false;
	}

	private bool TryCallForHelp()
	{
		if(_isDeadOrCollected)
		{
			return false;
		}

		// The timer runs only while the bubble is hidden, so each wait starts after the previous
		// message closes.
		if(_speechBubble.SpriteIsShowing() == false)
		{
			_callForHelpTimer += Time.deltaTime;

			if(_callForHelpTimer >= _callForHelpTime)
			{
				// Ok, we met our time requirement, test random now. if successful, show up AND reset timer
				int chance = (int)Random.Range(0.0f, 100.0f);

				// Whole values from 0 to 60 pass, so once the timer is due a call succeeds roughly
				// 61 times in 100. A failed roll is retried on the next frame, because the timer
				// is not reset.
				if(chance <= chanceToCallForHelp)
				{
					// Good chance, the egg managed to dump call for help!
					_callForHelpTimer = 0.0f;
					// Later waits are 5 to 10 seconds, without the extra second added to the first
					// one.
					_callForHelpTime = Random.Range(_callForHelpMinTime, _callForHelpMaxTime);
				
					// Lets show it!
					_speechBubble.Show(RandDir());
					return true;
				}
			}
		}

		return false;
	}

	private Vector3 RandDir()
	{
		// The offset starts at 0.55 of the sprite height, takes a random x within 1.22 either
		// side, and adds a lift of 0.25*(1.33-|x|). That adds about 0.33 at x=0 and about 0.03 at
		// the edges, which forms an arc; z of -1 places the bubble in front.
		float maxY = _sprite.sprite.height * 0.55f;

		Vector3 randPos_Dir = Vector3.up * maxY;
		randPos_Dir.x = Random.Range(-1.22f, 1.22f);
		randPos_Dir.y += 0.25f * (1.33f - Mathf.Abs(randPos_Dir.x));
		randPos_Dir.z = -1.0f;

		return randPos_Dir;
	}

}
