/*
 * Steers the global Physics.gravity from device tilt or from a drag gesture while keeping its
 * magnitude fixed. initGravity captures the magnitude once into the static gravity field and then
 * zeroes Physics.gravity. Update either maps the calibrated accelerometer reading to a direction
 * or applies VectorDragger's last completed drag. It then wakes the cached rigidbodies and tells
 * registered StuckPhysicsCorrecters when the direction has changed enough. Most state is static,
 * so it is shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GravityTumbler : MonoBehaviour {

	private const float ZFactorThreshold = 0.8f;
	private const float ZFactorPower = 1.5f;
	
	[System.Serializable]
	public class TiltControls {
		/// <summary>
		/// Accelerometer thresholds: InverseLerp maps each Low value to 0 and each High value to 1.
		/// </summary>
		public float _xDownLow = -0.3f;
		public float _xDownHigh = -0.8f;
		public float _xUpLow = 0.2f;
		public float _xUpHigh = 0.8f;
		public float _ySideLow = 0.3f;
		public float _ySideHigh = 0.8f;
	}

	/// <summary>
	/// Fallbacks used when no calibration is stored.
	/// </summary>
	private const float defCalibX = -0.01f;
	private const float defCalibY = -0.04f;
	private const float defCalibZ = -1.09f;
	static public Vector3 CalibratedDown = Vector3.zero;
	public float _calibrationClamp = 0.9f;
	
	public TiltControls _tiltControls = new TiltControls();

	public float _gravityScale;
	public float _rotationDelta;
	
	private static List<StuckPhysicsCorrecter> _correctors = new List<StuckPhysicsCorrecter>();
	private float _timeSinceLastNotification = 0f;
	
	/// <summary>
	/// Starts at -π/2, pointing straight down.
	/// </summary>
	private static float _lastGravityAngleNotificated = -Mathf.PI * 0.5f;
	private static bool _useTiltControls = false;
	private static bool _tiltDisabled = false;
	
	private static VectorDragger _vectorDragger;
	
	private Rigidbody[] _rigidBodies;
	/// <summary>
	/// 0 means the magnitude has not been captured yet.
	/// </summary>
	private static float gravity;
	
	private Vector2 startDragPosition;
	private bool isDragging;
	private bool _calibrationReadFromFile = false;

	public static bool IsUsingTilt {
		get {
			return _useTiltControls;
		}
	}
	
	void FailSafe_LoadCalibrated()
	{
		// Reloads when tilt is on and either a component is zero or this instance has not read the
		// file yet.
		if (_useTiltControls) {
			if (CalibratedDown.x == 0 || CalibratedDown.y == 0 || CalibratedDown.z == 0
				|| !_calibrationReadFromFile) {
				CalibratedDown = default(Vector3);
				CalibratedDown.x = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityX", defCalibX);
				CalibratedDown.y = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityY", defCalibY);
				CalibratedDown.z = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityZ", defCalibZ);
				_calibrationReadFromFile = true;
			}
		}
	}
	
	public void OnEnable() {
		FailSafe_LoadCalibrated();
	}
	
	public void Start() {
		_useTiltControls = PreviewLabs.PlayerPrefs.GetBool("controlMethod", true);
		SetUseTiltControls(_useTiltControls);
		FailSafe_LoadCalibrated();
	}
	
	public void Awake()
	{
		FailSafe_LoadCalibrated();
		
		// Caches the rigidbodies that exist at this moment; bodies created later are not included.
		if (_rigidBodies == null || _rigidBodies.Length == 0) {
			init();
		}
		initGravity();
		
		// Looks for a sibling named VectorDragger under the parent.
		if (_vectorDragger == null) {
			_vectorDragger = 
				gameObject.transform.parent.Find("VectorDragger").gameObject.GetComponent<VectorDragger>();
		}
		
		if (_vectorDragger != null) {
			_vectorDragger.enabled = true;
		}
		
		wakeAll();
	}

	public void Sleep()
	{
		if (_vectorDragger == null) {
			_vectorDragger = 
				gameObject.transform.parent.Find("VectorDragger").gameObject.GetComponent<VectorDragger>();
		}
		
		if (_vectorDragger != null) {
			_vectorDragger.enabled = false;
		}			
		
		SleepAll();
	}
	
	public void initGravity()
	{
		_tiltDisabled = false;
		// Runs only until a magnitude is captured. For example, zero gravity becomes down, a scale
		// of 3 stores 3, and gravity is then cleared so nothing moves until a direction is chosen.
		if (gravity.Equals(0)) {
			if (Physics.gravity.magnitude == 0) {
				Physics.gravity = Vector3.down;
			}
			Physics.gravity *= _gravityScale;
			gravity = Physics.gravity.magnitude;

			Physics.gravity = Vector3.zero;
		}
	}
			
	public static void EmptyCorrecters() {
		_correctors.Clear();
	}
	
	public static void RegisterCorrecter(StuckPhysicsCorrecter correcter) {
		_correctors.Add(correcter);
	}
	
	/// <summary>
	/// Calls less than 0.4 s apart are skipped; a return of 0 resets the caller's timer. The
	/// default of 99.9 bypasses the throttle for drags.
	/// </summary>
	private static float NotifyCorrecters(float timeSinceLastNotification = 99.9f) {
		if (timeSinceLastNotification < 0.4f) {
			return timeSinceLastNotification;
		}
		
		Vector3 gravityDir = Physics.gravity.normalized;
		float angle = Mathf.Atan2(gravityDir.y, gravityDir.x);
		
		// check whether we're coming from - to +
		if (Mathf.Sign(angle) != Mathf.Sign(_lastGravityAngleNotificated)
			&& Mathf.Abs(angle) > Mathf.PI - 1.0f
			&& Mathf.Abs(_lastGravityAngleNotificated) > Mathf.PI - 1.0f) {
			// Near ±π, where atan2 flips sign, the plain difference test is replaced by a
			// comparison against the new angle shifted by π.
			if ((angle < 0 && Mathf.Abs(_lastGravityAngleNotificated - (angle + Mathf.PI)) < 1.0f) ||
				(angle > 0 && Mathf.Abs(_lastGravityAngleNotificated - (angle - Mathf.PI)) < 1.0f)) {
				
				// setting the gravity to be slightly different
				// from when we moved triggers for instance
				// this if prevents that
				return timeSinceLastNotification;
			}
			
		} else if (Mathf.Abs(_lastGravityAngleNotificated - angle) < 1.0f) {
			// same direction; no need to recalc
			return timeSinceLastNotification;
		}
		
		// Reached only for a change of at least 1 radian, about 57°.
		foreach(StuckPhysicsCorrecter corr in _correctors) {
			if (corr != null) {
				corr.Moved();
			}
		}
		
		_lastGravityAngleNotificated = angle;
		return 0f;
	}
	
	public static void DisableTilt() {
		_tiltDisabled = true;
		// A fixed downward gravity that does not use the captured magnitude.
		Physics.gravity = new Vector3(0, 3.6125f * -1.0f, 0);
	}
	
	public static void SetUseTiltControls(bool useTilt) {
		_useTiltControls = useTilt;
		
		// Disallow screen saver for tilt controls
		if (_useTiltControls && !_tiltDisabled) {
			// DisableTilt does not update this, so a call here is needed afterward to restore the
			// system timeout.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		} else {
			// System timeout if not using tilt controls
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
	
	public void Update()
	{
		_timeSinceLastNotification += Time.deltaTime;
		
		if (_useTiltControls && !_tiltDisabled) {

			float gravityX = 0f;
			float gravityY = 0f;
			
			AccelerationEvent accel = Input.GetAccelerationEvent(0);
			Vector3 dir = accel.acceleration;
			
			// Only a negative calibration shifts the reading: x = -0.01 adds 0.01, and a positive
			// x changes nothing.
			dir.x -= Mathf.Min(0f, CalibratedDown.x);
			
			bool facingDown = true;

			if (dir.x <= _tiltControls._xDownLow) {
				// Device x drives vertical gravity; for example, dir.x = -0.55 gives
				// InverseLerp(-0.3, -0.8, -0.55) = 0.5, so gravityY is -0.5.
				gravityY = -Mathf.InverseLerp(_tiltControls._xDownLow, _tiltControls._xDownHigh, dir.x);
			}
			else if(dir.x >= _tiltControls._xUpLow) {
				gravityY = Mathf.InverseLerp(_tiltControls._xUpLow, _tiltControls._xUpHigh, dir.x);
				facingDown = false;
			}

			bool straightenUp = false;
			if (dir.y <= -_tiltControls._ySideLow) {
				// Device y drives horizontal gravity with its sign inverted.
				gravityX = Mathf.InverseLerp(-_tiltControls._ySideLow, -_tiltControls._ySideHigh, dir.y);
				straightenUp = true;
			}
			else if (dir.y >= _tiltControls._ySideLow) {
				gravityX = -Mathf.InverseLerp(_tiltControls._ySideLow, _tiltControls._ySideHigh, dir.y);
				straightenUp = true;
			} else if (facingDown) {
				// up was ~invalid; pull straight down
				gravityY = -1;
			}

			// With a sideways tilt the vertical part is shrunk so sideways dominates: -0.5 becomes
			// max(-0.5, -0.1) = -0.1, and an upward value is cut to a tenth.
			if (straightenUp) {
				if (facingDown) {
					gravityY = Mathf.Max(gravityY, -0.1f);
				} else {
					gravityY *= 0.1f;
				}
			}

			if (gravityX != 0f || gravityY != 0) {
				// Normalizing makes the magnitude equal the captured gravity whatever the raw mix.
				Physics.gravity = Vector3.Normalize(new Vector3(gravityX, gravityY, 0)) * gravity;
				wakeAll();
				_timeSinceLastNotification = NotifyCorrecters(_timeSinceLastNotification);
			}
			
		} else {
			if (_vectorDragger == null) {
				return;
			}
			
			if (_vectorDragger.JustCompletedDrag) {
				// The drag direction is used directly, and NotifyCorrecters runs without
				// throttling.
				Physics.gravity = _vectorDragger.LastDrag.normalized * gravity;
				wakeAll();
				NotifyCorrecters();
			}
		}
	}

	public void SleepAll() {
		// Zero gravity first, so sleeping bodies are not pulled awake again.
		Physics.gravity = Vector3.zero;
		
		if (_rigidBodies == null) {
			init();
		}
		
		if (_rigidBodies != null && _rigidBodies.Length > 0) {
			for (int i = 0; i < _rigidBodies.Length; i++) {
				Rigidbody rb = _rigidBodies[i];
				if (rb != null) {
					rb.sleepVelocity = 0f;
					rb.Sleep();
				}
			}
		}
	}
	
	
	public void defaultGravity()
	{
		initGravity();
	
		// Straight down at the captured magnitude.
		Physics.gravity = new Vector3(0, -1, 0) * gravity;
	}
	
	public void init()
	{
		_rigidBodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
	}
	
	
	private void rotateGravity(float rotationAngle)
	{
		Vector3 currentDir = Physics.gravity;
		
		float cosRotAngle = Mathf.Cos(rotationAngle);
		float sinRotAngle = Mathf.Sin(rotationAngle);
		
		// Standard 2D rotation with z dropped: rotating (0, -g) by π/2 gives (g, 0).
		float resultx = currentDir.x * cosRotAngle - currentDir.y * sinRotAngle;
		float resulty = currentDir.x * sinRotAngle + currentDir.y * cosRotAngle;
		
		Physics.gravity = new Vector3 (resultx, resulty, 0);
		
		wakeAll();
	}
	
	private void wakeAll()
	{
		if (_rigidBodies != null && _rigidBodies.Length > 0) {
			for (int i = 0; i < _rigidBodies.Length; i++) {
				Rigidbody rb = _rigidBodies[i];
				if (rb != null) {
					rb.WakeUp();
				}
			}
		}
	}
}
