/*
 * Moves the object once, at Start, to the left or right screen edge, measured in world units from
 * the main camera, then disables itself.
 */
using UnityEngine;

/// <summary>
/// Use this to place a given gameobject at the edge of the screen, 
/// to, at build (when it's called), in Start, set it to it's 
/// position relative to the screen.
/// </summary>
public class PositionAtScreenHorizontalEdge : MonoBehaviour
{
	/// <summary>
	/// Choose, either left or right edge of the screen
	/// </summary>
	public bool _isLeftEdge = false;
	
	/// <summary>
	/// The offset amplitude at which to modify the gameobject's position
	/// </summary>
	public float _offset = 0.0f;
	
	private void Start()
	{
		float leftRight = 1.0f;
		if(this._isLeftEdge)
		{
			leftRight = -1.0f;
		}
		
		// Determine the width of the screen in world units
		float leftEdgeX = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
		float rightEdgeX = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
		// Example: with the camera at x 10, a world width of 20, the right edge and an offset of
		// -1, the object lands at x 19. The offset is not mirrored for the left edge.
		float screenWidth = rightEdgeX - leftEdgeX;
		
		//and modify its horizontal position by taking cam pos half screenwidth and applying an On Screen X Offset
		Vector3 pos = this.transform.position;
		pos.x = Camera.main.transform.position.x + screenWidth * 0.5f * leftRight + this._offset;
		this.transform.position = pos;
		
		this.enabled = false;
	}
}
