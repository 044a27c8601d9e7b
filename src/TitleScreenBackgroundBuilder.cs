/*
 * Fills the title screen with enough tiled copies of the front and back skyline prefabs to cover
 * the camera's width, then disables itself because it only runs once from Awake. Copies are laid
 * side by side starting at the left screen edge. Each copy's WrapScrollMovement gets a wrap width
 * equal to the whole row, so a piece leaving one end reappears at the other.
 */
using UnityEngine;

public class TitleScreenBackgroundBuilder : MonoBehaviour 
{
	public Transform _frontSkylinePrefab;
	public Transform _backSkylinePrefab;
	public float _frontSkylineLoop;
	public float _backSkylineLoop;
	public Transform _bgParent;
	
	void Awake() 
	{
		build();
		enabled = false;
	}
	
	void build() 
	{
		//build skyline, front and back
		float screenLeft = Camera.main.ScreenToWorldPoint( new Vector3( 0,0,0 ) ).x;
		float screenRight = Camera.main.ScreenToWorldPoint( new Vector3(Screen.width,0,0) ).x;
		float screenWidth = screenRight - screenLeft;

		// Two extra pieces keep the row wider than the screen while it scrolls. For example, a
		// screen 20 units wide with a loop of 6 gives RoundToInt(3.33) = 3, plus 2 = 5 pieces and
		// a wrap width of 30.
		int numFrontSkylines = Mathf.RoundToInt(screenWidth / _frontSkylineLoop) + 2;
		Vector2 frontMovementBounds = new Vector2(numFrontSkylines * _frontSkylineLoop, 12);
		for( int i=0; i < numFrontSkylines; i++ )
		{
			Transform frontSkylinePiece = Instantiate(_frontSkylinePrefab) as Transform;
			frontSkylinePiece.parent = _bgParent;
			Vector3 pos = frontSkylinePiece.position;
			pos.x = screenLeft + i * _frontSkylineLoop;
			frontSkylinePiece.position = pos;
			WrapScrollMovement movement = frontSkylinePiece.GetComponent<WrapScrollMovement>();
			movement._wrapSize = frontMovementBounds;
			// The wrap region starts one piece-width left of the screen, so a piece wraps only
			// after it has fully left view.
			movement._minBounds.x = screenLeft - _frontSkylineLoop;
		}
		
		// The back layer uses the same layout with its own piece width, so its piece count can
		// differ from the front layer's.
		int numBackSkylines = Mathf.RoundToInt(screenWidth / _backSkylineLoop) + 2;
		Vector2 backMovementBounds = new Vector2(numBackSkylines * _backSkylineLoop, 12);
		for( int i=0; i < numBackSkylines; i++ )
		{
			Transform backSkylinePiece = Instantiate(_backSkylinePrefab) as Transform;
			backSkylinePiece.parent = _bgParent;
			Vector3 pos = backSkylinePiece.position;
			pos.x = screenLeft + i * _backSkylineLoop;
			backSkylinePiece.position = pos;
			WrapScrollMovement movement = backSkylinePiece.GetComponent<WrapScrollMovement>();
			movement._wrapSize = backMovementBounds;
			movement._minBounds.x = screenLeft - _backSkylineLoop;
		}
	}
}
