/*
 * A LevelObject that drives a hinge joint's motor at one of two target velocities: the default, or
 * the triggered one after setOn(true). The hinge must be assigned through the hinge setter before
 * Start, or Start logs an error and destroys the object. The current velocity picks the sprite
 * animations, looping sound and smoke. Zero switches them off, a positive value shows "ccw" and a
 * negative one shows "cw". Both velocities are saved and loaded as invariant-culture strings.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class Motor : LevelObject
{
    private const string LockedSoundGroup = "MOTOR";

    public float _defaultVelocity = 40.0f;
    public float _triggeredVelocity;
    public Transform _smokeEffect;

    private float _currentVelocity;

	private HingeJoint _hinge;
    private float _rotationModifier;
    private EasySprite _motorSprite;
    private EasySprite _motorIndicatorSprite;
    PlaysSoundsAdvanced _playsSoundScript;
    
    private CachedParticleEmitter smokeParticleSystem;
    
    public override void Start()
	{
		base.Start();

        // Only the hinge setter assigns _hinge, so it must be called before Start runs.
        if (_hinge == null)
		{
			Debug.LogError("A motor was not setup correctly");
            UnityEngine.Object.Destroy(gameObject);
			return;
		}

		_currentVelocity = _defaultVelocity;

		_hinge.useMotor = true;
		JointMotor motor = _hinge.motor;
        // An infinite force puts no limit on how hard the motor pushes toward its target velocity.
        motor.force = float.PositiveInfinity;
		_hinge.motor = motor;

        _playsSoundScript = gameObject.GetComponent<PlaysSoundsAdvanced>();
        if (_playsSoundScript == null)
        {
            Debug.LogWarning("Motor failed to find its PlaysSound-script !");
        }

        if (_smokeEffect != null)
        {
            smokeParticleSystem = _smokeEffect.GetComponentInChildren<CachedParticleEmitter>();
            if (smokeParticleSystem == null)
            {
                Debug.LogWarning("Motor failed to find it's ParticleSystem !");
            }
        }
        
        // Children named "motorSprite" and "motorIndicatorSprite" with EasySprite components are
        // required. If either is missing, Find returns null and the GetComponent call throws.
        _motorSprite = gameObject.transform.Find("motorSprite").GetComponent<EasySprite>();
		_motorSprite.sprite.SetSizeXY(3f, 3f);
        _motorIndicatorSprite = gameObject.transform.Find("motorIndicatorSprite").GetComponent<EasySprite>();
		_motorIndicatorSprite.sprite.SetSizeXY(3f, 3f);

        setAnimation();
	}

    public override string getOtherAttributes()
    { 
        string[] attributeNames = new string[2];
        string[] attributeValues = new string[2];
        attributeNames[0] = "defaultVelocity";
        // The invariant culture writes 40.5 as "40.5" in every locale, matching the parse in
        // setOtherAttributes.
        attributeValues[0] = _defaultVelocity.ToString(CultureInfo.InvariantCulture);
        attributeNames[1] = "triggeredVelocity";
        attributeValues[1] = _triggeredVelocity.ToString(CultureInfo.InvariantCulture);
        return getParsedOtherAttributes(attributeNames, attributeValues);
    }

    protected override void setOtherAttributes(Hashtable attributes)
    {
        _defaultVelocity = float.Parse(attributes["defaultVelocity"] as string, CultureInfo.InvariantCulture);
        _triggeredVelocity = float.Parse(attributes["triggeredVelocity"] as string, CultureInfo.InvariantCulture);
    }
    
	/// <summary>
	/// For example, with a default of 40 and a triggered value of -40, setOn(true) targets -40 and
	/// the indicator plays "cw", while setOn(false) returns to 40 and "ccw".
	/// </summary>
	public void setOn(bool on)
	{
		if (on)
		{
			_currentVelocity = _triggeredVelocity;
		}
		else
		{
			_currentVelocity = _defaultVelocity;
		}

		JointMotor motor = _hinge.motor;
		motor.targetVelocity = _currentVelocity;
		_hinge.motor = motor;

        setAnimation();
    }

    private void setAnimation()
    {
        // Only an exact zero counts as off; any other value keeps the sound, indicator and smoke
        // running.
        if (_currentVelocity == 0)
        {
            _motorSprite.playAnim("off");
            _motorIndicatorSprite.setShowing(false);

            //Stop looping sound
            if (_playsSoundScript != null)
            {
                _playsSoundScript.StopSound();
            }

            //Kill smoke effect
            if (smokeParticleSystem != null)
            {
                smokeParticleSystem.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            _motorIndicatorSprite.setShowing(true);
            _motorSprite.playAnim("on");

            //Start looping sound
            if (_playsSoundScript != null)
            {
                // The sound is requested as looping and is stopped only when the velocity becomes
                // zero.
                _playsSoundScript.PlayShared("idle", "motor", true);
            }

            if (_currentVelocity > 0)
            {
                _motorIndicatorSprite.playAnim("ccw");
            }
            else
            {
                _motorIndicatorSprite.playAnim("cw");
            }

            if (smokeParticleSystem != null)
            {
                smokeParticleSystem.gameObject.SetActiveRecursively(true);
            }
        }
    }

    public HingeJoint hinge
    {
        set
        {
            _hinge = value;
        }
    }
}
