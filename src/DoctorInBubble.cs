using System;
using UnityEngine;

[RequireComponent (typeof(PlaysSoundsAdvanced))]
[RequireComponent (typeof(EasySprite))]
public class DoctorInBubble : MonoBehaviour
{
    private const float minTimeBetweenLaughs = 7f;	//Minimum time between laughs in seconds

    public float _startEscapeVelocity;	//The initial velocity of the blocks escape, after death
    public float _hoverHeight;	//The max. height the doctor moves to and away from origin when hovering
    public float _hoverTimeScale;	//Controls the speed of the hover-movement (1 == 1 hover per sec.).
    public float _pauseBeforeEscape;	//Seconds to wait after playing the Death-sequence, before the escape starts.
    private EasySprite _sprite;
    private Transform _transform;
    private PlaysSoundsAdvanced _soundPlayer;
    private PlaysSounds _helicopterLoopSound;

    //Hovering
    private bool _hoverIsAcitve = true;
    private bool _isDead;
    private bool _isDying;
    private float _hoverTimer;
    private float _deathTimer;
    private float _escapeVelocity;

    private bool isLaughing;
    private float laughingTimer;
    private float laughingTimerMax = minTimeBetweenLaughs;


    int chanceToStartLaugh = 33;

    void Start ()
    {
        _sprite = GetComponent<EasySprite>();

        _transform = transform;

        //Counter the parent's scale
        float newScale = 1f / _transform.parent.localScale.x;
        _transform.localScale = new Vector3(newScale,newScale,1f);
        
        //Create propellersprite
        _propellerSprite = SpriteLoader.addSprite("propeller", gameObject, false, 1f, 1f, (int)SpriteLayer.MAIN, true, 0);
        _propellerSprite.drawLayer = _sprite._drawLayer-1;
        _propellerSprite.SetOffset(new Vector3(0,-1.3f,0));
        _propellerSprite.PlayAnim("idle",false);

        _sprite.sprite.SetAnimCompleteDelegate(animationComplete);
        _sprite.playAnim("idle");

        //Setup a laughter-timer
        laughingTimer = laughingTimerMax - 0.5f;
        TryStartLaughing();

        //Provide this instance with a soundplayer
        _soundPlayer = gameObject.GetComponent<PlaysSoundsAdvanced>();
        if (_soundPlayer == null)
        {
            Debug.LogError("DoctorInBubble failed to find it's PlaySoundsAdvanced-script !");
        }

        //Provider this instance with a PlaySounds-reference for the helicopter sfx
        _helicopterLoopSound = gameObject.GetComponent<PlaysSounds>();
        if (_helicopterLoopSound == null)
        {
            Debug.LogError("DoctorInBubble failed to find it's PlaySounds-script for helicopter loop sfx !");
        }
    }

    public void hurt()
    {
        _sprite.playAnim("hurt");

        if (_soundPlayer)
        {
            _soundPlayer.PlayRandomSound("drBubble_hurt", true, false);
        }

        laughingTimer = 0f;
    }

    public void die()
    {
        _sprite.playAnim("outro");
        _isDying = true;

        if (_helicopterLoopSound != null)
        {
            _helicopterLoopSound.StopSound();
        }

        if (_soundPlayer != null)
        {
            _soundPlayer.PlayHookedRandomSound(
                true,
                PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD,
                DeathSoundComplete,
                "drBubble_death",
                true,
                1f
                );
        }

        _escapeVelocity = _startEscapeVelocity;
    }

    private void DeathSoundComplete()
    {
        _isDying = true;
        _isDead = true;
    }
    
    private bool TryStartLaughing() 
    {
        if (_isDead || _isDying)
        {
            return false;
        }

        if (isLaughing)
        {
            isLaughing = false;
            laughingTimer = 0;
        }
        else
        {
            laughingTimer += Time.deltaTime;
            if (laughingTimer >= laughingTimerMax)
            {
                int rnd = (int)UnityEngine.Random.Range(0f, 100f);

                if (rnd <= chanceToStartLaugh)
                {
                    if (_soundPlayer)
                    {
                        laughingTimerMax = 0f;
                        _soundPlayer.PlayRandomSound("drBubble_laugh", true, false, out laughingTimerMax);
                        
                        if (laughingTimerMax > 0f)
                        {
                            laughingTimerMax += minTimeBetweenLaughs * UnityEngine.Random.Range(1f, 1.88f);
                            _sprite.playAnim("laugh");
                            isLaughing = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        laughingTimerMax = minTimeBetweenLaughs * UnityEngine.Random.Range(1f, 1.88f);
                        _sprite.playAnim("laugh");
                        isLaughing = true;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void animationComplete()
    {
        if (!TryStartLaughing())
        {
            _sprite.playAnim("idle");
        }
    }

    void Update ()
    {
        if (_isDying)
        {
            updateDeathSequence();
            return;
        }

        TryStartLaughing();

        updateHover();
    }
    /// <summary>
    /// Restarts hovering at pre-roation position which is also the center for the hover-movement
    /// </summary>
    public void StartHovering()
    {
        _hoverIsAcitve = true;
    }
    /// <summary>
    /// Pauses hovering at the doctors current position
    /// </summary>
    public void PauseHover()
    {
        _hoverIsAcitve = false;
    }
    /// <summary>
    /// Rotates the Doctor on the z-axis by rotationAngle.
    /// If rotationAngle is close to 0, restarts hovering.
    /// Otherwise, pauses hovering.
    /// </summary>
    /// <param name="rotationAngle">The angle to rotate by</param>
    /// <param name="skipRotation">Set to true to only start or pause hovering without rotating</param>
    public void Rotate(float rotationAngle, bool skipRotation = false)
    {
        //Only restart hovering if we roate back to original rotation.
        if (Mathf.Abs(rotationAngle) < 0.1f)
        {
            StartHovering();
        }
        else
        {
            PauseHover();
        }

        if (!skipRotation)
        {
            transform.Rotate(Vector3.forward, rotationAngle);
        }
    }
    /// <summary>
    /// Update the up-and-down motion while hovering
    /// </summary>
    private void updateHover()
    {
        if (_hoverIsAcitve == true)
        {
            //Make sure _hoverTimer loops between 0-1
            _hoverTimer = (_hoverTimer + Time.deltaTime * _hoverTimeScale) % 1f;

            Vector3 localPos = _transform.localPosition;

            //Move along the gravity direction away from origin
            localPos = Physics.gravity.normalized * (SinusLookup.getSinus(_hoverTimer) * _hoverHeight);
            _transform.localPosition = localPos;
        }
    }
    /// <summary>
    /// Updates position of the escaping mechanism after death
    /// </summary>
    private void updateDeathSequence()
    {
        _deathTimer += RealTime.deltaTime;

        //Escape after the pause.
        if (_deathTimer >= _pauseBeforeEscape)
        {
            _escapeVelocity += RealTime.deltaTime * 20;
            _transform.Translate(0,_escapeVelocity * RealTime.deltaTime,0);
        }

        //Do horizontal panic-shaking before escaping
        if (_deathTimer > 1.2f && _deathTimer < _pauseBeforeEscape)
        {
            Vector3 shakePos = _transform.localPosition;
            shakePos.x = UnityEngine.Random.Range(-0.02f,0.02f);
            _transform.localPosition = shakePos;
        }
    }

    private Sprite _propellerSprite;
    private void OnDestroy()
    {
        //Destroy all sprites added to the sprite manager.
        if (_propellerSprite != null)
        {
            _propellerSprite.manager.RemoveSprite(_propellerSprite);
        }
    }
}
