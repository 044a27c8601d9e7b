/*
 * Snaps the object to a screen anchor chosen per axis, plus a pixel or percentage offset, by
 * converting that screen point to world space through the main camera. Start records the original
 * world position so RestoreToUnalteredPosition can return to it. It then positions the object
 * unless ExecuteScreenPositioningOnStart is off.
 */
using UnityEngine;

/// <summary>
/// Use this to place a given gameobject's Transform by using any known position value
/// Center, Top, bottom, right, left (most accurate for ortho camera types though, but you can still force it by getting the Z position of the camera into the equation).
/// Also allows a padding offset (so the right align could actually be moved left of the red bar that always exist on that side)
/// </summary>
public class PositionPixelsFromEdge : MonoBehaviour
{
	#region " Horizontal Positions Enum "
	public enum XAlignment {LEFT, CENTER, RIGHT, NOTHING}
	public XAlignment XAlign = XAlignment.NOTHING;

	#endregion

	#region " Vertical Positions Enum "
	public enum YAlignment {TOP, CENTER, BOTTOM, NOTHING}
	public YAlignment YAlign = YAlignment.NOTHING;
	#endregion

	#region " Offset"
	public bool OffsetInPercent = false;
	public Vector2 Offset = Vector2.zero;
	#endregion

	public bool ExecuteScreenPositioningOnStart = true;

	#region " Monobehaviour "
	public virtual void Start()
	{
		this._unAlteredPosition = this.transform.position;
		if(this.ExecuteScreenPositioningOnStart)
		{
			this.SetToScreenPosition();
		}
	}
	#endregion

	#region " Instance Methods "

	public void RestoreToUnalteredPosition()
	{
		this.transform.position = this._unAlteredPosition;
	}

	public Vector3 GetUnalteredPosition()
	{
		return this._unAlteredPosition;
	}
	public void SetToScreenPosition()
	{
		Vector3 myOriginalWorldPosition = this.transform.position;
		
		// Determine the width of the screen
		float screenwidth = (float)Screen.width;
		float screenHeight = (float)Screen.height;
		
		//horizontal offset/padding
		float xOffset = 0;

		//vertical offset/padding
		float yOffset = 0;
		
		// Anchors in pixels: LEFT is 0, RIGHT is the full width, and CENTER is half the width
		// through the default branch. NOTHING leaves 0 here, and that value is later replaced by
		// the original coordinate.
		switch(this.XAlign)
		{
			case XAlignment.LEFT:
			{
				xOffset = 0.0f;
			}break;
			
			case XAlignment.RIGHT:
			{
				xOffset = screenwidth;
			}break;
			
			case XAlignment.NOTHING:
			{
				//do nothing with it
			}break;
			
			default:
			{
				xOffset = screenwidth / 2.0f;
			}break;
		}

		// Screen pixel 0 is the bottom, so TOP uses the full height.
		switch(this.YAlign)
		{
			case YAlignment.TOP:
			{
				yOffset = screenHeight;
			}break;
			
			case YAlignment.BOTTOM:
			{
				yOffset = 0.0f;
			}break;
			
			case YAlignment.NOTHING:
			{

				//do nothing with it
			}break;
			
			default:
			{
				yOffset = screenHeight / 2;
			}break;
		}
		
		Vector2 offset = this.Offset;
		if(this.OffsetInPercent == true)
		{
			// Percentages are turned into pixels, leaving Offset as set; for example, 10 on a
			// 1024-wide screen becomes 102.4.
			offset.x = screenwidth * (this.Offset.x/100);
			offset.y = screenHeight * (this.Offset.y/100);
		}

		xOffset += offset.x;
		yOffset += offset.y;

		// Determine the width of the screen in world units
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(xOffset, yOffset, 0.0f));
		
		// Example: RIGHT with Offset.x -50 on a 1024-wide screen converts pixel 974 to world
		// space. An axis set to NOTHING keeps its original world value instead.
		if(this.XAlign == XAlignment.NOTHING)
		{
			worldPos.x = myOriginalWorldPosition.x;
		}

		if(this.YAlign == YAlignment.NOTHING)
		{
		
			worldPos.y = myOriginalWorldPosition.y;
		}
		//reset it's z position also
		worldPos.z = (myOriginalWorldPosition.z);
		
		this.transform.position = worldPos;
	}

	#endregion

	#region " Private Data "
	private Vector3 _unAlteredPosition;
	#endregion
}
