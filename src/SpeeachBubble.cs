/*
 * Shows a sprite bubble at a given local position while a random voice sound from one category
 * plays, and hides it when that sound ends. Start builds the sprite and the sound player at
 * runtime, so Show and Hide depend on Start having run. A static counter shared by all bubbles
 * lets only one bubble show at a time.
 */
using UnityEngine;

public class SpeeachBubble : MonoBehaviour
{
	public static readonly string NameOfTransform = "SpeechBubble";
	
	public SpriteLayer _spriteLayer = default(SpriteLayer);
	public string _spriteName = string.Empty;
	public int _drawLayer = 2;
	public string _soundCategory = string.Empty;
	
	private const int NumShowingMax = 1;
	/// <summary>
	/// Shared by every bubble. Show adds one and Hide removes one, and the count never goes below
	/// zero.
	/// </summary>
	private static int NumShowing = 0;
	
	private EasySprite _sprite = null;
	private PlaysSoundsAdvanced _soundPlayer = null;
	private AudioSource _audioSource = null;
	private PulsatingScale _animationComponent = null;
	
	public AudioSource AudioSrc
	{
		get {return _audioSource;}
		// If this is set after Start, the sound player's current audio source component is
		// destroyed and replaced by this one. If it is set before Start, Start hands it to the
		// sound player instead of letting the player create its own.
		set 
		{
			_audioSource = value;
			if(_soundPlayer != null)
			{
				if(_soundPlayer._audioSource != null)
				{
					Destroy(_soundPlayer._audioSource);
				}
				_soundPlayer._audioSource = _audioSource;
			}
		} 
	}
	
	private void Start () 
	{
		name = NameOfTransform;
		
		_sprite = gameObject.AddComponent<EasySprite>();
		_sprite._useSpriteMapSize = true;
		_sprite._drawLayer = _drawLayer;
		_sprite._spriteManagerLayer = _spriteLayer;
		_sprite._initSpriteAtStart = false;
		_sprite._initialOffset = Vector3.forward * -1f;
		
		_sprite.initSprite(_spriteName);
		_sprite.setShowing(false);
		
		_soundPlayer = gameObject.AddComponent<PlaysSoundsAdvanced>();
		if (_audioSource != null)
		{
			_soundPlayer._createAudioSource = false;
			_soundPlayer._audioSource = _audioSource;
		}
		else
		{
			_soundPlayer._createAudioSource = true;
		}
		
		_soundPlayer._useRandomPitch = true;
		_soundPlayer._pitchRandomRangeMin = 0.95f;
		_soundPlayer._pitchRandomRangeMax = 1.15f;
		
		_soundPlayer._useRandomVolume = true;
		_soundPlayer._volumeRandomRangeMin = 0.3f;
		_soundPlayer._volumeRandomRangeMax = 0.7f;
		
		_soundPlayer.Init();
		
		if (_audioSource == null)
		{
			_audioSource = _soundPlayer._audioSource;
		}
		
		_animationComponent = GetComponent<PulsatingScale>();
		if (_animationComponent != null)
		{
			_animationComponent.enabled = false;
		}
	}
	
	public bool SpriteIsShowing ()
	{
		if (_sprite == null)
		{
			return false;
		}
		return !_sprite.IsHidden();
	}
	
	public void Show (Vector3 localPos)
	{
		// With NumShowingMax at 1, the call is ignored while any bubble is already counted as
		// showing.
		if (NumShowing + 1 > NumShowingMax)
		{
			return;
		}
		
		_sprite.setShowing(true);
		
		transform.localPosition = localPos;
		
		// Hide is passed as the hook for the end of the sound, so the bubble disappears when the
		// voice line finishes.
		_soundPlayer.PlayHookedRandomSound(true, PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD, Hide, _soundCategory, false, 0.9f);
		
		++NumShowing;
		
		if (_animationComponent != null)
		{
			_animationComponent.enabled = true;
		}
	}
	
	public void Hide ()
	{
		if (_sprite != null)
		{
			_sprite.setShowing(false);
		}
		
		if (_soundPlayer != null)
		{
			_soundPlayer.StopSound();
		}
		--NumShowing;
		if (NumShowing < 0)
		{
			NumShowing = 0;
		}
		
		if (_animationComponent != null)
		{
			_animationComponent.enabled = false;
		}
	}
}
