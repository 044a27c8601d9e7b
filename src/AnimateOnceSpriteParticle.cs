/*
 * A pooled particle that plays its sprite's start animation each time it is enabled and
 * deactivates its object when that animation completes.
 */
using UnityEngine;

public class AnimateOnceSpriteParticle : SpriteAlphaFadeCachedParticle 
{
	void Start() 
	{
		// The completion callback is registered once at Start and serves every later reuse.
		_sprite.sprite.SetAnimCompleteDelegate(animationOver);
	}
	
	private void animationOver()
	{
		gameObject.active = false;
	}
	
	protected override void init()
	{
		base.init();
		
		_sprite.playAnim( _sprite._startAnimation );
	}
}
