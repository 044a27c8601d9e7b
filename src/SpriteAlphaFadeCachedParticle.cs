/*
 * A cached particle whose sprite fades by lerping its colour from _clearColor at fadeScale 0 to
 * _startColor at fadeScale 1.
 */
using UnityEngine;

public class SpriteAlphaFadeCachedParticle : CachedParticle
{
	public EasySprite _sprite;
	
	public Color _startColor = Color.white;
	public Color _clearColor = new Vector4(1,1,1,0);
	
	
	protected override void init()
	{
		_sprite.setShowing(true);
		_sprite.setColor(_startColor);
	}
	
	protected override void setFade (float fadeScale)
	{
		// For example, with the default white colours, a fadeScale of 0.5 gives alpha 0.5.
		_sprite.setColor(Color.Lerp(_clearColor, _startColor, fadeScale));
	}
}
