/*
 * Detects left-mouse presses that fall inside this object's collider bounds and calls the
 * overridable select. The static ignore flag silences every item at once.
 */
using UnityEngine;

public class ClickableItem : MonoBehaviour {
	private static bool _ignore;

	public static bool ignore {
		set { _ignore = value; }
	}

	private float _cameraDistance;

	public void Start() {
		_cameraDistance = -Camera.main.transform.position.z;
	}

	public void Update() {
		if (_ignore) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			Vector3 mousePosition = Input.mousePosition;
			// Depth is chosen so the screen point converts onto this object's z plane, using the
			// camera distance stored at Start.
			mousePosition.z = transform.position.z + _cameraDistance;
			mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
			if (this.collider.bounds.Contains(mousePosition)) {
				select();
			}
		}
	}

	protected virtual void select() {
	}
}
