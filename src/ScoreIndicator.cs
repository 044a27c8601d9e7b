/*
 * Pops up a score label at a position and hides it again after _lifeTime seconds. It starts
 * hidden, and each show call restarts the countdown and can set the number shown.
 */
using UnityEngine;

public class ScoreIndicator : MonoBehaviour 
{
	private Transform _transform;
	private float _lifeTimer;
	
	public float _lifeTime;
	public TextMesh _textMesh;
	
	public void Awake()
	{
		_transform = transform;
		gameObject.active = false;
	}
	
	public void show(Vector3 position)
	{
		gameObject.active = true;
		_transform.position = position;
		_lifeTimer = _lifeTime;
	}
	
	public void show(Vector3 position, int value)
	{
		_textMesh.text = value.ToString();
		show (position);
	}
	
	public void Update()
	{
		_lifeTimer -= Time.deltaTime;
		if (_lifeTimer <= 0)
		{
			gameObject.active = false;
		}
	}
}
