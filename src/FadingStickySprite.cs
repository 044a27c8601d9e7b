/*
 * Fades an EasySprite on the same object from a start tint to an end tint over a set number of
 * seconds, then hides it and removes both the sprite component and this component. Start applies
 * the start tint and turns the component off when the lifetime is zero; Update then advances the
 * fade each frame. SetSprite can swap in another sprite and animation at any time while keeping
 * the current tint. If the object loses its parent, the fade ends at once.
 */
using UnityEngine;

public class FadingStickySprite : MonoBehaviour
{
    public Color _startTint = new Color(1,1,1,1);	//Color when this object is spawned
    public Color _endTint = new Color(1,1,1,0);		//Color after "timeAlive" amount of seconds
    public float _timeAlive = 5.0f;					//Amount of seconds to live for
    public string _animationName = string.Empty;	//Name of animation to play when the sprite is set
    private float _timer = 0;						//Keeps track of time this object has been alive
    private EasySprite _sprite;
    
    private Color _currentTint;
    
    // Use this for initialization
    void Start () 
    {
        _sprite = gameObject.GetComponent<EasySprite>();
        _currentTint = _startTint;
        _sprite.setColor(_currentTint);

        // A zero lifetime would make Update divide by zero for its progress, so the component is
        // disabled instead and the sprite keeps the start tint. A negative lifetime is turned
        // positive.
        if (_timeAlive == 0.0f)
        {
            enabled = false;
        }
        else
        {
            _timeAlive = Mathf.Abs(_timeAlive);
        }

    }

    private void TryStartAnimation()
    {
        if (!string.IsNullOrEmpty(_animationName))
        {
            try
            {
                // Any exception from playAnim is caught and logged. The name is then cleared, so
                // later calls skip the animation instead of failing again.
                _sprite.playAnim(_animationName);
            }
            catch
            {
                Debug.LogWarning(string.Format("FadingStickySprite failed to animation \"{0}\" for sprite named \"{1}\" ! Continues without animation.", _animationName, _sprite._spriteName));
                _animationName = string.Empty;
            }
        }
    }

    private void Update()
    {
        // Once detached from its parent, the sprite is hidden and removed without finishing the
        // fade. The return keeps the rest of Update from running on a component that
        // DestroyImmediate has just removed.
        if (transform.parent == null)
        {
            _sprite.setShowing(false);
            Destroy(_sprite);
            DestroyImmediate(this);
            return;
        }

        _timer += Time.smoothDeltaTime;
        if (_timer >= _timeAlive)
        {
            _sprite.setShowing(false);
            Destroy(_sprite);
            DestroyImmediate(this);
        }
        else
        {
            // Progress is elapsed time over lifetime. For example, with _timeAlive 5 and _timer 2,
            // p is 0.4, and with the default tints the alpha goes from 1 to 0.6.
            float p = Mathf.Clamp01(_timer / _timeAlive);
            _currentTint = Color.Lerp(_startTint,_endTint,p);
            _sprite.setColor(_currentTint);
        }
    }
    public void SetSprite(string spriteName, string animationName)
    {
        // SetSprite may run before Start, so the sprite is looked up here as well. Without an
        // EasySprite the call does nothing.
        if (_sprite == null)
        {
            _sprite = gameObject.GetComponent<EasySprite>();
        }
        if (_sprite == null)
        {
            return;
        }

        _sprite.initSprite(spriteName);
        _sprite.setColor(_currentTint);
        _animationName = animationName;

        TryStartAnimation();
    }
}
