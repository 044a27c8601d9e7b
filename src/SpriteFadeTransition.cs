using UnityEngine;

/// <summary>
/// Fades a full-screen EasySprite from clear white to opaque white as the Transition fade value
/// rises. init stretches the sprite to cover the camera view. The sprite is enabled from fade start
/// and disabled when onFadeEnd runs.
/// </summary>
public class SpriteFadeTransition : Transition 
{
	public EasySprite	_sprite;
	private Color		_clearWhite = new Vector4(1,1,1,0);

	protected override void onFadeStart()
	{	
		_sprite.enabled = true;
		_sprite.setColor(_clearWhite);
		
		SpriteLoader.sortDrawingOrder();
	}
	
	protected override void onFadeEnd()
	{
		_sprite.enabled = false;
	}

	protected override void init()
	{
		// Make the size of the sprite = to the size of the screen
		Vector3 bl = Camera.main.ScreenToWorldPoint(Vector3.zero);
		Vector3 tr = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		
		float width = tr.x - bl.x;
		float height = tr.y - bl.y;
		
		Vector3 scale = _sprite.transform.localScale;
		scale.x = width;
		scale.y = height;
		_sprite.transform.localScale = scale;
	}
	
	protected override void setFade(float fadeScale)
	{
		// fadeScale 0 gives a fully transparent sprite and 1 gives opaque white.
		_sprite.setColor(Color.Lerp(_clearWhite, Color.white, fadeScale));
	}
}
