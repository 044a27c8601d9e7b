/*
 * Deactivates its GameObject once it lies beyond a set horizontal distance from the main camera,
 * checked every frame.
 */
using UnityEngine;

public class InactivateIfFarFromCamera : MonoBehaviour
{
	//this script inactivates the gameobject if it is further away from the camera than a given x distance
	//it is used to inactivate collectibles and obstacles that are not on the screen anymore and will never be visible again
	//for optimization purposes
	private Transform _transform;
	private Transform _mainCamera;
	
	public float _xDistance;
	
	void Start()
	{
		_transform = transform;
		_mainCamera = Camera.main.transform;
	}
	
	void Update()
	{
		// The sign of _xDistance picks the side: with -20 and the camera at x 100, the object goes
		// inactive once its x drops below 80.
		if(_xDistance > 0)
		{
			if(_transform.position.x > _mainCamera.position.x+_xDistance)
			{
				gameObject.active = false;
			}
		}
		else
		{
			if(_transform.position.x < _mainCamera.position.x+_xDistance)
			{
				gameObject.active = false;
			}
		}
	}
}
