/*
 * While the editor is not playing, pins this object's z position and z scale on every update, plus
 * its x and y scale and any chosen rotation axes when those are enabled. In play mode, Awake
 * removes the component, so nothing is forced at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForcePositionsInEditor : MonoBehaviour
{
	public float _zPosition = 0;
	public float _zScale = 1;
	public float _xRotation = 0, _yRotation = 0, _zRotation = 0;
	public bool _forceXRotation = true, _forceYRotation = true, _forceZRotation = false;
	public bool _forceXScale = false, _forceYScale = false;
	public float _xScale = 1;
	public float _yScale = 1;
	
	void Awake()
	{
		if(Application.isPlaying)
		{
			Destroy(this);
		}
	}
	
	void Update()
	{
		Vector3 pos = transform.position;
		pos.z = _zPosition;
		transform.position = pos;

		Vector3 scale = transform.localScale;
		scale.z = _zScale;

		if(_forceXScale)
		{
			scale.x = _xScale;
		}
		if(_forceYScale)
		{
			scale.y = _yScale;
		}
		
		transform.localScale = scale;

		// Unforced axes keep the angles read back from eulerAngles.
		Vector3 rot = transform.rotation.eulerAngles;
		if(_forceXRotation)
		{
			rot.x = _xRotation;
		}
		if(_forceYRotation)
		{
			rot.y = _yRotation;
		}
		if(_forceZRotation)
		{
			rot.z = _zRotation;
		}
		
		transform.rotation = Quaternion.Euler(rot);
	}
}
