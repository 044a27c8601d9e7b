/*
 * Handles a treasure piece that sits under a physics body. Touching the player collects it,
 * touching a damsel tries to stick it there, and enough hard hits break it. Collecting and
 * breaking both emit an effect, report an achievement step, hide the sprite, turn off colliders
 * and then destroy the parent object. The parent goes either at once or when a sound ends. Static
 * counters cap how many collect and break sounds play at the same time.
 */
using UnityEngine;

[RequireComponent (typeof(PlaysSoundsAdvanced))]
public class Treasure : MonoBehaviour 
{	
	public EasySprite _sprite = null;
	public string[] _spriteNames = null;
	public float[] _spriteYOffset = null;

	private PlaysSoundsAdvanced _playsSoundsScript = null;
	
	private Rigidbody _parentRigidBody = null;
	private bool _isStuck = false;
	/// <summary>
	/// Counts the hard hits left before the treasure breaks. Start sets it to 3.
	/// </summary>
	private int _hits = 0;
	public float _hurtVelocity;
	
	private CachedParticleEmitter _destroyedEffect = null;
	private CachedParticleEmitter _collectedEffect = null;
	
	/// <summary>
	/// Set once collecting or breaking has begun, so later trigger contacts are ignored while the
	/// sound plays out.
	/// </summary>
	private bool _willBeDeleted = false;

	protected const int NumBreakSoundsMax = 2;	
	protected static int NumBreakSounds = 0;
	protected const int NumCollectedSoundsMax = 3;
	protected static int NumCollectedSounds = 0;
	
	// Use this for initialization
	public void Start () 
	{
		_parentRigidBody = transform.parent.rigidbody;
		_hits = 3;
		_destroyedEffect = ParticleSystemManager.getEmitter(ParticleSystemType.TREASURE_DESTROYED);
		_collectedEffect = ParticleSystemManager.getEmitter(ParticleSystemType.TREASURE_COLLECTED);
		int spriteIndex;
		// A single random index picks both the sprite name and its y offset, so _spriteYOffset
		// needs at least as many entries as _spriteNames.
		spriteIndex = Random.Range(0, _spriteNames.Length);
		_sprite._initialOffset.y = _spriteYOffset[spriteIndex];
		_sprite.initSprite (_spriteNames[spriteIndex]);
		_playsSoundsScript = GetComponent<PlaysSoundsAdvanced>();
		
		if (_playsSoundsScript != null)
		{
			_playsSoundsScript.Init();
		}
		else
		{
			Debug.LogError("Treasure failed to find it's PlaysSoundsAdvanced-script !");
		}
		
		// Every treasure that starts resets the shared sound counters to zero.
		NumCollectedSounds = 0;
		NumBreakSounds = 0;
	}
	
	private void Crushed_SoundCompleted ()
	{
		if (NumBreakSounds > 0)
		{
			--NumBreakSounds;
		}
		Destroy(transform.parent.gameObject);
	}
	
	private void Collected_SoundCompleted ()
	{
		if (NumCollectedSounds > 0)
		{
			--NumCollectedSounds;
		}
		Destroy(transform.parent.gameObject);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		var otherLayer = LayerMask.LayerToName(other.gameObject.layer).ToLower();
		var isGUILayer = string.Compare(otherLayer, "gui") == 0;
		
		if(isGUILayer)
			return;

		if(other.gameObject.CompareTag("Player") && !_isStuck && !_willBeDeleted)
		{
			collected();
		}
		else if(other.gameObject.CompareTag("Damsel") && !_isStuck && !_willBeDeleted)
		{
			stickTo(other.gameObject);
		}
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		var otherLayer = LayerMask.LayerToName(collision.gameObject.layer).ToLower();
		var isGUILayer = string.Compare(otherLayer, "gui") == 0;
		
		if(isGUILayer)
			return;
		
		// Only impacts faster than _hurtVelocity count. With _hurtVelocity at 5, hits at 6, 7 and
		// 8 break the treasure on the third, while a hit at 4 changes nothing.
		if(collision.relativeVelocity.magnitude > _hurtVelocity)
		{
			_hits--;
			if(_hits <= 0)
			{
				destroy();
			}
		}
	}
	
	public void stickTo(GameObject stickToThis)
	{
		Damsel d = stickToThis.GetComponent<Damsel>();
		if( d != null)
		{
			bool success = d.attachTreasure(this);
			// Physics only stops when the damsel accepts the treasure. Otherwise the treasure
			// keeps moving and can still be collected or broken.
			if(success)
			{
				_isStuck = true;
				stopPhysics();
			}
		}
	}
	
	private void stopPhysics()
	{
		_parentRigidBody.velocity = Vector3.zero;
		_parentRigidBody.detectCollisions = false;
		_parentRigidBody.useGravity = false;
		_parentRigidBody.angularVelocity = Vector3.zero;
	}
	
	public void collected()
	{
		_collectedEffect.emit(transform.position);
		Messenger<Treasure>.Broadcast("TREASURE_COLLECTED_EVENT", this);
		_sprite.enabled = false;
		DisableAllColliders();
		
		PiecesSocial.Instance.UpdateAndReport("grp.collect1ktreasures", 1d, false);

		_willBeDeleted = true;
		// At most three collect sounds run at once. Beyond that the parent is destroyed
		// immediately. Otherwise Collected_SoundCompleted destroys it and frees the slot when the
		// sound ends.
		if (NumCollectedSounds < NumCollectedSoundsMax)
		{
			++NumCollectedSounds;
			_playsSoundsScript.PlayHookedRandomSound(true, PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD, Collected_SoundCompleted, "treasure_collect", true, 1f);
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
	}

	public void destroy()
	{
		_destroyedEffect.emit(transform.position);
		_sprite.enabled = false;
		DisableAllColliders();
		
		PiecesSocial.Instance.UpdateAndReport("grp.break1ktreasures", 1d, false);
		
		_willBeDeleted = true;
		// Uses the same scheme as collecting, but allows at most two break sounds at once.
		if (NumBreakSounds < NumBreakSoundsMax)
		{
			++NumBreakSounds;
			_playsSoundsScript.PlayHookedRandomSound(true, PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD, Crushed_SoundCompleted, "treasure_break", true, 1f);
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
	}
	
	private void DisableAllColliders()
	{
		if(gameObject.collider != null)
			gameObject.collider.enabled = false;

		//disable collider on parent Transform aswell
		if(gameObject.transform.parent != null)
		{
			Collider parentCollider = gameObject.transform.parent.GetComponent<Collider>();
			if(parentCollider != null)
				parentCollider.enabled = false;
		}

		// GetComponentsInChildren also returns this object's own colliders, so this covers the
		// treasure and everything below it.
		Collider[] childrenColliders = gameObject.GetComponentsInChildren<Collider>();
		foreach(Collider otherCollider in childrenColliders)
		{
			if( otherCollider != null)
				otherCollider.enabled = false;
		}
	}

}
