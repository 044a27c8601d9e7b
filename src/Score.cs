/*
 * Drives a score popup. It starts at startScale and grows toward targetScale while drifting in a
 * random direction that bends every directionChangesSpeed seconds, then it pauses in place and
 * destroys its object maxSecondsPaused seconds later. Start clamps the inspector values and picks
 * the first heading. Update advances the timers, scale and position by Time.deltaTime, so a
 * timeScale of 0, as Pause.pause sets, freezes the popup. The pause comes after
 * maxSecondsBeforePause seconds, or earlier with the PAUSE action when the target scale is
 * reached.
 */
using System;
using UnityEngine;

public sealed class Score : MonoBehaviour
{
    #region "Types"

    /// <summary>
    /// Chooses what Update does once currentScale reaches targetScale. With NOTHING, the popup
    /// keeps moving at full size until the pre-pause timer runs out.
    /// </summary>
    public enum ScoreMaxScaledAction
    {
        DESTROY = 0,
        PAUSE = 1,
        NOTHING = 2,
    }
    #endregion "Types"

    //
    //	Variables exposed to the inspector
    //
    public float startScale = 1.0f;
    public float targetScale = 3.0f;
    public float scalingSpeed = 0.85f;
    public float directionChangesSpeed = 0.33f;
    public float maxSecondsPaused = 2.0f;
    public float movingSpeed = 5.55f;
    public ScoreMaxScaledAction whenMaxScaled = ScoreMaxScaledAction.PAUSE;
    public float maxSecondsBeforePause = 5.0f;
    public bool rotateTowardsDirection = true;


    private float currentScale;
    private float updateTimer_life;
    private float updateTimer_direction;
    private float updateTimer_prePause;
    private Vector3 movementDirection = Vector3.up;
    private EasySprite sprite;
    private bool isPaused = false;


    //
    //	Monodevvy functions
    //

    void Start()
    {
        //	Set scaling speeds
        if (startScale < 0.0f) startScale = 0.0f;
        if (scalingSpeed < 0.1f) scalingSpeed = 0.1f;
        if (directionChangesSpeed < 0.1f) directionChangesSpeed = 0.1f;
        if (maxSecondsPaused < 1.0f) maxSecondsPaused = 1.0f;
        if (maxSecondsBeforePause < 1.0f) maxSecondsBeforePause = 1.0f;
        if (movingSpeed < 0.0f) movingSpeed = 0.0f;

        //	Save sprite component
        sprite = this.gameObject.GetComponent<EasySprite>();

        //	Set initial mesh size
        currentScale = startScale;
        this.transform.localScale = new Vector3(currentScale, currentScale, 1);

        //	Set initial random movement direction
        movementDirection.x = UnityEngine.Random.Range(-1.0f, 1.0f);
        // Popups near the top start moving downward and those near the bottom start upward; 4.7
        // and -2 are world y positions.
        if (this.transform.position.y > 4.7f)
        {
            movementDirection.y = UnityEngine.Random.Range(-1.0f, 0.0f);
        }
        else if (this.transform.position.y < -2.0f)
        {
            movementDirection.y = UnityEngine.Random.Range(0.0f, 1.0f);
        }
        else
        {
            movementDirection.y = UnityEngine.Random.Range(-1.0f, 1.0f);
        }

        // Tilts the popup by up to 20 degrees according to x, in opposite senses for downward and
        // upward motion. A y of exactly 0 leaves the rotation unchanged.
        if (movementDirection.y < 0.0f)
        {
            this.transform.localRotation = Quaternion.Euler(0f, 0f, movementDirection.x * 20.0f);
        }
        else if (movementDirection.y > 0.0f)
        {
            this.transform.localRotation = Quaternion.Euler(0f, 0f, movementDirection.x * -20.0f);
        }
    }


    void Update()
    {
        float dt = Time.deltaTime;

        // While paused, only the life timer runs. With maxSecondsPaused at 2, the object is
        // destroyed on the first frame at or past 2 seconds.
        if (this.isPaused)
        {
            //	Update lifetime
            this.updateTimer_life += dt;

            //	Check to see if we should destroy this score popup
            if (this.updateTimer_life >= this.maxSecondsPaused)
            {
                Destroy(this.gameObject);
            }
            else return;
        }


        //	Update timers
        this.updateTimer_direction += dt;
        this.updateTimer_prePause += dt;

        // The time-based pause resets the life timer before maxSecondsPaused starts counting.
        if (this.updateTimer_prePause >= this.maxSecondsBeforePause)
        {
            this.isPaused = true;
            this.updateTimer_life = 0.0f;
            return;
        }


        //	Check to see if we need to change direction
        if (this.updateTimer_direction >= this.directionChangesSpeed)
        {
            UpdateDirection();
        }


        //	Update scale
        this.currentScale += dt * this.scalingSpeed;
        // With the defaults, the scale goes from 1 to 3 at 0.85 per second and reaches the target
        // after about 2.35 seconds.
        if (this.currentScale >= this.targetScale)
        {
            this.currentScale = this.targetScale;
            this.transform.localScale = new Vector3(this.currentScale, this.currentScale, 1);

            if (this.whenMaxScaled == ScoreMaxScaledAction.DESTROY)
            {
                Destroy(this.gameObject);
                return;
            }
            else if (this.whenMaxScaled == ScoreMaxScaledAction.PAUSE)
            {
                // Unlike the time-based pause, this does not reset the life timer, so the destroy
                // countdown continues from its current value.
                this.ForcePaused(true);
                return;
            }
        }
        else
        {
            this.transform.localScale = new Vector3(this.currentScale, this.currentScale, 1);
        }


        //	Update position
        this.UpdatePosition();
    }


    //
    //	Public member functions
    //

    public void ForcePaused(bool paused)
    {
        this.isPaused = paused;
    }


    public EasySprite GetSpriteComponent()
    {
        return this.sprite;
    }

    public void SetAnim(string animName)
    {
        // sprite is assigned in Start, so this relies on Start having run and on the object having
        // an EasySprite.
        this.sprite.playAnim(animName);
    }


    //
    //	Private member functions
    //
    void UpdateDirection()
    {
        //	Reset timer
        this.updateTimer_direction = 0.0f;

        //	Reflect direction
        Vector3 _normal = Vector3.Reflect(this.movementDirection, -Physics.gravity.normalized);


        //	Add some randomness
        _normal.x = Mathf.Clamp(_normal.x - UnityEngine.Random.Range(-0.33f, 0.33f), -1.0f, 1.0f);
        // x is shifted by up to 0.33 either way and y is scaled by 0.9 to 1.1, each then clamped
        // to the range -1 to 1.
        _normal.y = Mathf.Clamp(_normal.y * UnityEngine.Random.Range(0.9f,1.1f), -1.0f, 1.0f);



        // When gravity points more sideways than up or down, the jittered x and y are swapped
        // before the second reflection.
        if (Mathf.Abs(Physics.gravity.normalized.x) > Mathf.Abs(Physics.gravity.normalized.y))
        {
            //	swap x, y
            float swap = _normal.x;
            _normal.x = _normal.y;
            _normal.y = swap;
        }

        //	Reflect again to fix continuity
        this.movementDirection = Vector3.Normalize(Vector3.Reflect(this.movementDirection, _normal));

        //	Preserve 2D
        this.movementDirection.z = 0.0f;
    }


    void UpdatePosition()
    {
        // Zero speed returns early. Otherwise each frame moves the popup by direction times speed
        // times frame time, with speed 5.55 by default.
        if (this.movingSpeed == 0.0f) return;
        this.gameObject.transform.position += this.movementDirection * this.movingSpeed * Time.deltaTime;
    }
}
