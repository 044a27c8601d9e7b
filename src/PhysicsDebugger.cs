/*
 * Labels each Rigidbody found at enable time with its velocity, sleep state, hinge velocity and
 * collision mode at its screen position. Sleeping bodies show in red, others in green.
 */
using UnityEngine;

public class PhysicsDebugger : MonoBehaviour {

	private Rigidbody[] 	_bodies;

	private void OnEnable()
	{
		_bodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
	}

	private void OnGUI()
	{
		if(_bodies != null)
		{
			foreach(Rigidbody body in _bodies)
			{
				if(body == null)
					continue;
				GUI.color = Color.green;
				string text = body.velocity.ToString();
				if(body.IsSleeping())
				{
					GUI.color = Color.red;
					text += " SLEEPING";
				}

				if(body.hingeJoint != null)
				{
					text += "\nHinge: " + body.hingeJoint.velocity.ToString();
				}

				text += "\n" + body.collisionDetectionMode.ToString();

				Vector3 sp = Camera.main.WorldToScreenPoint(body.transform.position);
				// Screen points count y upward but GUI rects count it downward, hence
				// Screen.height minus y.
				GUI.Label(new Rect(sp.x, Screen.height - sp.y, 200, 80),text);
			}
		}
	}

}
