/*
 * Spins the object about z at _speed degrees per second.
 */
using UnityEngine;

public class RotatingMovement : MonoBehaviour 
{
	public float _speed;
	
	private Transform _transform;
	
	void Start() 
	{
		_transform = transform;
	}
	
	void Update() 
	{
		_transform.Rotate(Vector3.forward * _speed * Time.deltaTime);
	}
}
