/*
 * Draws four coloured edge sprites on a game object and removes them on Destroy. The constructor
 * divides the thickness by the object's scale so edges keep the same world thickness on
 * non-uniform blocks. The other dimension is 1, so each edge spans its full side.
 */
using UnityEngine;

public class BlockOutline {
	private Sprite[] _sprites;
	
	public BlockOutline(float outlineSize, GameObject client, Color color) {
		_sprites = new Sprite[4];
		// For example, size 0.05 on a y scale of 2 gives 0.025 local height.
		float invScaleY 	= (1f/client.transform.localScale.y) * outlineSize; 
		float invScaleX		= (1f/client.transform.localScale.x) * outlineSize;
		
		// Top, bottom, right and left edges; the border vector times 0.5 later moves each edge's
		// centre onto the ±0.5 boundary.
		_sprites[0] = CreateOutlineStretch(1, invScaleY,  Vector3.up,    "outlineHorizontal", client, color);
		_sprites[1] = CreateOutlineStretch(1, invScaleY, -Vector3.up,    "outlineHorizontal", client, color);
		_sprites[2] = CreateOutlineStretch(invScaleX, 1,  Vector3.right, "outlineVertical", client, color);
		_sprites[3] = CreateOutlineStretch(invScaleX, 1, -Vector3.right, "outlineVertical", client, color);
 	}
	
	private Sprite CreateOutlineStretch(float width, float height, Vector3 border, string spriteName, GameObject client, Color color) {
		Sprite spr = SpriteLoader.addSprite(spriteName, client, false, width, height, (int)SpriteLayer.MAIN, false, 0);
		
		// use direct references so we can have multiple distinct outlines
		spr.drawLayer = 3;
		// Layer 3 keeps outlines under the skin sprites on layer 4.
		spr.SetColor(color);
		spr.SetOffset(border * 0.5f);
		return spr;
	}
	
	public void Destroy()
	{
		if (_sprites != null && _sprites.Length > 0) {
			for (int i = 0; i < _sprites.Length; i++) {
				Sprite s = _sprites[i];
				if (s != null) {
					s.manager.RemoveSprite(s);
				}
			}
		}
		
		// Nulling the array makes repeated Destroy calls do nothing.
		_sprites = null;
	}
}
