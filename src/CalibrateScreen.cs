/*
 * Runs an accelerometer calibration screen. Show resets the timers, hides the OK object and hides
 * the listed objects. Update samples the first acceleration event at _updatesPerSecond and
 * restarts the stability timer whenever any axis moves past _threshold. Once the device has stayed
 * within threshold for _timeToCalibrate seconds, OK shows the OK object for _okTime seconds, and
 * then Close runs. Close passes the stable reading to OnCalibrateComplete, restores the hidden
 * objects and deactivates the screen. After an unstable sample the screen shakes around its
 * starting local position.
 */
using System;
using UnityEngine;

public class CalibrateScreen : MonoBehaviour {
	public delegate void OnCalibrateDone(Vector3 calibrationResults);

	public OnCalibrateDone OnCalibrateComplete;
	public float _timeToCalibrate = 5f;
	public float _updatesPerSecond = 1f;
	public Vector3 _threshold = new Vector3(0.02f, 0.01f, 0.1f);

	public float _errorShakeTime = 0.5f;
	public float _errorShakeFactor = 0.1f;

	public Transform _progressBar;
	public GameObject _okObject;

	public float _okTime = 2.5f;

	public GameObject[] _gameObjectsToDeActivateOnShow;

	private AccelerationEvent _currentAccelerationEvent;
	private Vector3 _currentCalib = Vector3.zero;
	private float _stableTimer;
	private Vector3 _stableCalib = Vector3.zero;
	private float _generalTimer;
	private float _errorShakeTimer;

	private float _okTimer;
	private Vector3 _defaultPosition;

	private bool _isSorted;
	private void Start() {
		_currentAccelerationEvent = Input.GetAccelerationEvent(0);
		_currentCalib = _currentAccelerationEvent.acceleration;
		_generalTimer = 0f;

		_stableCalib = Input.GetAccelerationEvent(0).acceleration;
		_defaultPosition = transform.localPosition;
	}

	private void Update() {
		if (!_isSorted) {
			SpriteLoader.sortDrawingOrder(false);
			_isSorted = true;
		}

		// While the OK countdown runs, sampling, progress and shaking are all skipped; when the
		// countdown reaches zero the screen closes.
		if (_okTimer > 0f) {
			_okTimer -= RealTime.deltaTime;
			if (_okTimer <= 0f) {
				Close();
			}
			return;
		}

		_generalTimer += RealTime.deltaTime;
		_stableTimer += RealTime.deltaTime;


		if (_generalTimer >= 1f/_updatesPerSecond) {
			_currentAccelerationEvent = Input.GetAccelerationEvent(0);
			Vector3 _previousCalib = _currentCalib;
			_currentCalib = _currentAccelerationEvent.acceleration;
			// Each axis is compared with the previous sample, not with the stable reference; e.g.
			// with an x threshold of 0.02, going from 0.10 to 0.13 resets the timer and makes 0.13
			// the new stable reading.
			if (Mathf.Abs(_currentCalib.x - _previousCalib.x) > _threshold.x || Mathf.Abs(_currentCalib.y - _previousCalib.y) > _threshold.y || Mathf.Abs(_currentCalib.z - _previousCalib.z) > _threshold.z) {
				_stableTimer = 0f;
				_stableCalib = _currentCalib;
				_errorShakeTimer = _errorShakeTime;
			} else if (_stableTimer >= _timeToCalibrate) {
				// Success is only checked on sampling frames, so the OK state can arrive up to one
				// sample interval after _timeToCalibrate is reached.
				OK();
			}
			_generalTimer = 0f;
		}

		//Update progressbar
		Vector3 progress = _progressBar.localScale;
		// Bar width is the fraction of the required stable time reached; e.g. 2.5 s of 5 s scales
		// x to 0.5.
		progress.x = _stableTimer/_timeToCalibrate;
		_progressBar.localScale = progress;

		//Don't want a vibration animation, but a simple shaking is ok
		if (_errorShakeTimer > 0f) {
			_errorShakeTimer -= RealTime.deltaTime;
			Vector3 temp = _defaultPosition;
			temp.x += UnityEngine.Random.Range(-_errorShakeFactor, _errorShakeFactor);
			temp.y += UnityEngine.Random.Range(-_errorShakeFactor, _errorShakeFactor);
			transform.localPosition = temp;
		} else {
			transform.localPosition = _defaultPosition;
		}
	}

	public void Show() {
		_generalTimer = 0f;
		_stableTimer = 0f;
		_okTimer = 0f;
		gameObject.SetActiveRecursively(true);
		ToggleOkVisibility(false);

		if (_gameObjectsToDeActivateOnShow != null && _gameObjectsToDeActivateOnShow.Length > 0) {
			foreach (GameObject go in _gameObjectsToDeActivateOnShow) {
				if (go != null) {
					go.SetActiveRecursively(false);
				}
			}
		}
	}

	public void Close() {
		if (OnCalibrateComplete != null) {
			// Reports the reading captured when stability last restarted (or at Start), not the
			// latest sample.
			OnCalibrateComplete(_stableCalib);
		}

		if (_gameObjectsToDeActivateOnShow != null && _gameObjectsToDeActivateOnShow.Length > 0) {
			foreach (GameObject go in _gameObjectsToDeActivateOnShow) {
				if (go != null) {
					go.SetActiveRecursively(true);
				}
			}
		}
		//Just to make sure the values are reset
		_generalTimer = 0f;
		_stableTimer = 0f;
		gameObject.SetActiveRecursively(false);
	}

	private void OK() {
		_stableTimer = 0f;
		_okTimer = _okTime;
		ToggleOkVisibility(true);
	}

	private void ToggleOkVisibility(bool isOk) {
		_okObject.active = isOk;
		_progressBar.gameObject.active = !isOk;
	}
}
