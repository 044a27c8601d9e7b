/*
 * A shared hit effect: Start registers the instance, builds a hidden sprite and deactivates the
 * object. show reveals it and plays the knockback animation, and the animation-complete callback
 * hides it again.
 */
using UnityEngine;

public class KnockbackEffect : MonoBehaviour {
	
	private Sprite _sprite;
	
	private static KnockbackEffect _instance;
	
	// Use this for initialization
	void Start () {
		// instance stays null until this Start has run.
		_instance = this;
		
		_sprite = SpriteLoader.addSprite("captainKnockbackEffect", gameObject, false, 1f, 1f, (int)SpriteLayer.MAIN, true, 0);
		
		_sprite.SetAnimCompleteDelegate(onAnimationOver);
		_sprite.drawLayer = 20;
		
		_sprite.SetOffset(new Vector3(0f, 0.5f, 0f));
		
		_sprite.hidden = true;
		
		gameObject.active = false;
	}
	
	public static KnockbackEffect instance{
		get{
			return _instance;
		}
	}

	void onAnimationOver(){
		hide();
	}

	public void show(){
		_sprite.hidden = false;
		_sprite.PlayAnim("knockback", false);
	}
	
	public void hide(){
		_sprite.hidden = true;
		gameObject.active = false;
	}
	
	void OnDestroy(){
		if(_sprite != null)
			_sprite.manager.RemoveSprite(_sprite);
	}
	
	void OnDisable(){
		_sprite.hidden = true;
	}
}
