/*
 * Casts a ray along the cannon's local up axis against the Solid and Player layers. It stretches a
 * beam sprite to the hit point, moves a burn effect there, and broadcasts KILLED_BY_FIRE when the
 * hit collider is tagged "Player". While on, it recasts every 0.05 seconds. A Block overlapping
 * the cannon's trigger shrinks the beam to zero length just past the muzzle. FixedUpdate clears
 * that overlap flag and the trigger callbacks set it again, so it lasts only while contact
 * continues. bubbleCollision scatters particles along the beam and destroys the laser.
 */
using UnityEngine;

[RequireComponent (typeof(PlaysSoundsAdvanced))]
[RequireComponent (typeof(EasySprite))]
public class Laser : MonoBehaviour
{
    public Transform _beam;
    public Transform _burnEffect;
    private CachedParticleEmitter _destroyEffect;
    private int _laserCollisionMask;
    private Transform _transform;
    private int _overlappingBlocks;
    private bool _isOverlapped;
    private bool _isOn = false;

    private float _updateTimer;
    private EasySprite _cannonSprite;
    PlaysSoundsAdvanced _playsSoundScript;

    public void Start()
    {
        _transform = transform;
        
        _destroyEffect = ParticleSystemManager.getEmitter(ParticleSystemType.LASER_DESTROYED);

        int solidLayer = LayerMask.NameToLayer("Solid");
        int playerLayer = LayerMask.NameToLayer("Player");

        // The mask sets one bit per layer index, so the raycast only considers the Solid and
        // Player layers.
        _laserCollisionMask = 1 << solidLayer;
        _laserCollisionMask += 1 << playerLayer;

        _cannonSprite = gameObject.GetComponent<EasySprite>();

        _playsSoundScript = gameObject.GetComponent<PlaysSoundsAdvanced>();

        // _isOn starts false, so this first call counts as a change and plays the "on" animation
        // and sound once.
        turnOn(true);
        updateLaserLength();
    }

    public void toggleOn(bool isOn)
    {
        turnOn(isOn);
    }
    private void turnOn(bool isOn)
    {
        // Visibility of the beam and burn effect is set on every call. The animation, length
        // update and sound run only when the state changes.
        _beam.gameObject.active = isOn;
        _burnEffect.gameObject.active = isOn;

        if(_isOn != isOn)
        {
            if(isOn)
            {
                _cannonSprite.playAnim("on");
                updateLaserLength();
                if (_playsSoundScript != null)
                {
                    _playsSoundScript.PlayShared("On", "laser", false);
                }
            }
            else
            {
                _cannonSprite.playAnim("off");
            }
        }

        _isOn = isOn;
    }

    public void bubbleCollision()
	{
		//Spawn particles along length of beam
		Transform t = transform;
		// Beam length in world units is the beam's local Y scale times the cannon's Y scale, and a
		// particle is emitted every 0.4 units. For example, a length of 1 emits at 0, 0.4 and 0.8.
		float length = _beam.transform.localScale.y * t.localScale.y;
		for (float d = 0; d < length; d += 0.4f)
		{
			Vector3 p = t.position + t.up * d;
			_destroyEffect.emit(p);
		}

		//Destroy all effects and this laser
		GameObject.Destroy(_beam.gameObject);
		GameObject.Destroy(_burnEffect.gameObject);
		GameObject.Destroy(gameObject);

	}
    
    private void Update()
    {
        if (_isOverlapped)
        {
            // While a block overlaps the cannon, the beam is scaled to zero and the burn effect
            // sits 0.4 units past the muzzle.
            updateLaserLength(GetMuzzlePos() + _transform.up * 0.4f, 0);
        }
        else if(_isOn)
        {
            // Calling turnOn(true) every frame keeps the beam and burn objects active. Because
            // _isOn is already true, it does not replay the animation or sound.
            turnOn(true);
            _updateTimer += Time.deltaTime;
            // The raycast is throttled to one every 0.05 seconds instead of running every frame.
            if(_updateTimer >= 0.05f)
            {
                _updateTimer = 0.0f;
                updateLaserLength();
            }
        }
    }

    private Vector3 GetMuzzlePos()
    {
        Vector3 muzzlePosMod = _transform.up * 0.1f;
        return _transform.position + muzzlePosMod;
    }
    
    private void updateLaserLength()
    {
        //Calculate ray start
        Vector3 muzzlePos = GetMuzzlePos();

        //Calculate collision with next collider along LaserPointers path
        RaycastHit hit;
        // The ray reaches at most 25 units. With no hit, the beam keeps its previous length and
        // position.
        if(Physics.Raycast(muzzlePos, _transform.up, out hit, 25.0f, _laserCollisionMask))
        {
            float laserTipOffset = 0.4f;

            //Update beam position
            float beamLength = Vector3.Distance(hit.point, muzzlePos) - laserTipOffset;
            // The beam stops 0.4 short of the hit, while the burn effect goes on the hit point
            // itself. For example, a hit 5 units from the muzzle gives a magnitude of 4.6.
            updateLaserLength(hit.point, beamLength);

            //Send message if hit PLAYER
            if(hit.collider.CompareTag("Player"))
            {
                Messenger.Broadcast("KILLED_BY_FIRE");
            }
        }
    }
    private void updateLaserLength(Vector3 burnPoint, float magnitude)
    {
        //Grow or shiring the beam using its Y-scale
        Vector3 iScale = _beam.localScale;
        // The magnitude is in world units. Dividing by the cannon's Y scale turns it into the
        // beam's local scale, which bubbleCollision multiplies back to recover the length.
        iScale.y = magnitude / _transform.localScale.y;
        _beam.localScale = iScale;

        //Move beam up-wards to make the base of the beam at the laser
        _beam.localPosition = _beam.GetComponent<EasySprite>()._initialOffset + new Vector3(0,0.8f + iScale.y/2,0);

        //Move burn effect
        _burnEffect.position = burnPoint;
    }

    //Collision stuff
    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Block"))
        {
            _isOverlapped = true;
        }
    }
    /// <summary>
    /// FixedUpdate runs before the physics step's trigger callbacks. Clearing the flag here means
    /// it is true only if OnTriggerEnter or OnTriggerStay set it again in this step.
    /// </summary>
    private void FixedUpdate()
    {
        _isOverlapped = false;
    }
    private void OnTriggerStay(Collider other)
    {
        if(other.CompareTag("Block"))
        {
            _isOverlapped = true;
        }
    }
}
