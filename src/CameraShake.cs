/*
 * Jitters the main camera around the position it had when the component started, for a set time
 * and with a strength per axis. Static methods drive the one registered instance: StartShake
 * stores time and strength and enables it, and Update moves the camera each frame until the timer
 * runs out. Pausing parks the camera at its rest position and freezes the timer, remembering the
 * shaken position so it can be resumed.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

	private static CameraShake _instance;
	
	private static float _timer = 0f;
	private static Vector2 _intensity = new Vector2();
	private static Transform _cameraTransform;
	private static Vector3 _cameraDefaultPosition;
	
	public bool isPaused;
	private static Vector3 _cameraPositionBeforePause = Vector3.zero;

	
	public static void StopShake()
	{
		if(_instance != null && _instance.enabled)
		{
			_cameraTransform.position = _cameraDefaultPosition;
			_instance.enabled = false;	
		}
	}
	
	public static void TryPauseShake()
	{
		if(_instance != null && _instance.enabled && _instance.isPaused == false)
		{
			_cameraPositionBeforePause = _cameraTransform.position;
			_cameraTransform.position = _cameraDefaultPosition;
			_instance.isPaused = true;
		}
	}

	public static void TryResumePausedShake()
	{
		if(_instance != null && _instance.enabled == true && _instance.isPaused)
		{
			_cameraTransform.position = _cameraPositionBeforePause;
			_instance.isPaused = false;
		}
	}
	
	public static void StartShake(Camera camera, float time = 1f, float intensityX = 1f, float intensityY = 1f)
	{
		_timer = time;

		_cameraTransform = Camera.main.transform;

		_intensity.x = intensityX;
		_intensity.y = intensityY;
		
		// If no instance has run Start yet, the timer and strength are stored but no shake begins.
		if(_instance == null)
		{
			return;
		}
		
		_instance.enabled = true;
	}
	
	// Use this for initialization
	public void Start () {
		
		_cameraDefaultPosition = Camera.main.transform.position;
		_instance = this;
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(isPaused)
		{
			return;
		}

		_timer -= Time.deltaTime;
		if(_timer <= 0f)
		{
			_cameraTransform.position = _cameraDefaultPosition;
			enabled = false;
			return;
		}
		
		// Offsets are drawn fresh from the rest position each frame, so they never accumulate.
		Vector3 rand = _cameraDefaultPosition;
		rand.x += Random.Range(-_intensity.x, _intensity.x);
		rand.y += Random.Range(-_intensity.y, _intensity.y);
		_cameraTransform.position = rand;
	}
}
