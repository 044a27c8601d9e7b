/*
 * A pressure switch that is down while any collider not tagged "Treasure" stays in its trigger,
 * and up otherwise. FixedUpdate clears the overlap flag, OnTriggerStay sets it again during the
 * physics step, and LateUpdate compares it with the pushed state. On a change it plays the "down"
 * or "up" animation and the sound, then broadcasts PANEL_SWITCH_TOGGLED_EVENT.
 */
using UnityEngine;

[RequireComponent(typeof(PlaysSounds))]
[RequireComponent(typeof(EasySprite))]
public class PanelSwitch : MonoBehaviour
{
    private bool _overlapped;
    private bool _isPushed;
    private EasySprite _sprite;
    private PlaysSounds _playsSoundsScript;
    private bool _isOverlapped;

    public void Start()
    {
        _sprite = GetComponent<EasySprite>();
        _playsSoundsScript = GetComponent<PlaysSounds>();
        if (_playsSoundsScript != null)
        {
            _playsSoundsScript.Init();
        }
    }

    private void UpdatePushed()
    {
        // Sound and broadcast happen only when the state flips. The else branch returns so an
        // unchanged state stays silent.
        if (_isPushed && !_overlapped)
        {
            _isPushed = false;
            _sprite.playAnim("up");
        }
        else if (!_isPushed && _overlapped)
        {
            _isPushed = true;
            _sprite.playAnim("down");
        }
        else
        {
            return;
        }
        
        _playsSoundsScript.PlaySound();
        Messenger.Broadcast("PANEL_SWITCH_TOGGLED_EVENT");
    }

    public bool isPushed
    {
        get { return _isPushed; }
    }

    /// <summary>
    /// On frames with no fixed step, the flag keeps the last physics result, so the switch does not
    /// flicker between steps.
    /// </summary>
    private void FixedUpdate()
    {
        _overlapped = false;
    }
    
    public void OnTriggerStay(Collider other)
    {
        //We use the nugget to reset the state of an active switch.
        //If we don't check for this, we can't reset the block while standing on it
        if (!other.CompareTag("Treasure"))
        {
            _overlapped = true;
        }
    }

    private void LateUpdate()
    {
        UpdatePushed();
    }
}
