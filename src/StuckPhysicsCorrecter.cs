/*
 * Applies a corrective torque about Z to a body that stays put while tilted. After registering
 * with GravityTumbler, two Moved calls in a row with x and y unchanged within 0.01 trigger the
 * torque. The sign of the torque depends on the angle past the last multiple of 90 degrees.
 */
using UnityEngine;

public class StuckPhysicsCorrecter : MonoBehaviour 
{
	public float 		_correctionForce = 30;

	private Rigidbody 	_rigidbody;
	private Vector3 	_positionLastMove;
	private int 		_stuckMoves;


	// Use this for initialization
	void Start () 
	{
		if(hingeJoint != null)		// Correcting HingeJoints have proven to be OP
		{
			// Objects with a hinge joint get no correction: the component removes itself and never
			// registers.
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			_rigidbody = this.rigidbody;
		
			GravityTumbler.RegisterCorrecter(this);
		}
	}

	private void CorrectMe()
	{
		if(_rigidbody != null)
		{
			// The Z torque is _correctionForce times -1, 0 or 1, so a body already near a right
			// angle gets no push.
			_rigidbody.AddTorque(0, 0, _correctionForce * GetCorrectionDirection());
		}
	}

	public void	Moved()
	{	
		float tollerance = 0.01f;
		Vector3 pos = transform.position;
		if(pos.x >= _positionLastMove.x - tollerance && pos.x <= _positionLastMove.x + tollerance
		   && pos.y >= _positionLastMove.y - tollerance && pos.y <= _positionLastMove.y + tollerance)
		{
			_stuckMoves++;
		
			if(_stuckMoves >= 2)
			{
				CorrectMe();
				_stuckMoves = 0;
			}
		}
		else
		{
		_stuckMoves = 0;
		}
		
		_positionLastMove = transform.position;
	}
	
	private float	GetCorrectionDirection()
	{
		// Example: 30 degrees gives -1, 60 gives 1, and 91 gives 0, since 1 falls inside the 2
		// degree band around a right angle.
		float eulerZ = transform.rotation.eulerAngles.z % 90;

		if(eulerZ <= 2 || eulerZ >= 88)
			return 0;

		if(eulerZ < 45)
			return -1;

		return 1;
	}
}
