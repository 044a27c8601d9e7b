/*
 * Burns until a collider tagged "Block" enters its trigger, and is then put out. Putting it out
 * emits a smoke burst, broadcasts FIRE_EXTINGUISHED_EVENT with this fire, switches off the fire
 * emitter and the child hurt collider, and plays an extinguish sound. When that sound completes, a
 * social stat is reported and the object is destroyed. Awake takes the smoke emitter from the
 * particle manager; Start finds the sound player and the child named "Hurt collider". The
 * _isKilled flag makes the whole sequence run once.
 */
using UnityEngine;

[RequireComponent(typeof(PlaysSoundsAdvanced))]
public class Fire : MonoBehaviour
{
    private CachedParticleEmitter _destroyedEffect;
    public CachedParticleEmitter _fireEmitter;
    private PlaysSoundsAdvanced _soundPlayer;
    private FireHurtCollider _fireHurtCollider;

    private bool _isKilled = false;

    public void Start()
    {
        _soundPlayer = GetComponent<PlaysSoundsAdvanced>();
        if (_soundPlayer == null)
        {
            Debug.LogError("Fire failed to find it's PlaysSoundsAdvanced-script.");
        }

        Transform child = transform.Find("Hurt collider");
        if (child == null)
        {
            Debug.LogError("Fire failed to find it's FireHurtCollider !");
            return;
        }

        GameObject cgo = child.gameObject;
        if (cgo == null)
        {
            Debug.LogError("Fire failed to find it's FireHurtCollider !");
            return;
        }

        _fireHurtCollider = cgo.GetComponent<FireHurtCollider>();
        if (_fireHurtCollider == null)
        {
            Debug.LogError("Fire failed to find it's FireHurtCollider !");
            return;
        }

        // The hurt collider is enabled only if the fire has not already been put out before Start
        // ran.
        _fireHurtCollider.SetActive(!_isKilled);
    }

    public void Awake() 
    {
        _destroyedEffect = ParticleSystemManager.getEmitter(ParticleSystemType.SMOKE);

        _fireEmitter.enabled = true;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Block"))
        {
            killed();
        }
    }

    private void ExtinguishedSoundDone()
    {
        // Each extinguished fire adds 1 to the stat before the object is destroyed.
        PiecesSocial.Instance.UpdateAndReport("grp.extinguish500fires", 1d, false);
        Destroy(gameObject);
    }

    private void killed()
    {
        // Several blocks, or repeated contacts, can call this, but the flag lets only the first
        // call extinguish the fire.
        if (!_isKilled)
        {
            _destroyedEffect.emit(_fireEmitter.transform.position, transform.rotation);
            Messenger<Fire>.Broadcast("FIRE_EXTINGUISHED_EVENT", this);
            _isKilled = true;

            _fireEmitter.gameObject.SetActiveRecursively(false);

            //Hand the emitter back to its cache
            ObjectCache objectCacheScript = _fireEmitter.GetComponent<ObjectCache>();
            if (objectCacheScript != null)
            {
                objectCacheScript.OnDestroy();
            }

            if (_fireHurtCollider != null)
            {
                _fireHurtCollider.SetActive(false);
            }

            if (_soundPlayer != null)
            {
                // Destruction waits for the extinguish sound to finish. Without a sound player,
                // the stat report and destruction happen immediately in the else branch.
                _soundPlayer.PlayHookedRandomSound(
                    false,
                    PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD,
                    ExtinguishedSoundDone,
                    "fire_extinguished",
                    true,
                    0.9f);
            }
            else
            {
                ExtinguishedSoundDone();
            }
        }
    }
}
