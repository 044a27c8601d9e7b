/*
 * Samples the first accelerometer event as a coroutine run frame by frame. Reset seeds every
 * calibration value from the current reading and zeroes the timers. Start calls DoCalib once per
 * frame until Stop raises the abort flag or HasBeenStabilLongEnough becomes true. DoCalib adds
 * frame time to both timers. Once the general timer reaches 1/_updatesPerSecond, it takes a new
 * reading as LongestStableCalib and records the total elapsed time as LongestTimeStable.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AutoCalibration {
	public bool IsCurrentlyStabil { get; private set; }

	public Vector3 StableCalib { get; private set; }
	public float LongestTimeStable { get; private set; }
	public Vector3 LongestStableCalib { get; private set; }
	public bool HasBeenStabilLongEnough { get; private set; }

	public float _timeToCalibrate = 5f;
	public float _updatesPerSecond = 1f;
	public Vector3 _threshold = new Vector3(0.04f, 0.02f, 0.2f);

	private AccelerationEvent _currentAccelerationEvent;
	private Vector3 _currentCalib = Vector3.zero;
	private float _generalTimer;

	private bool _hasBeenAborted;

	private float _totalTime;

	public AutoCalibration() {
		Reset();
	}

	public float PercentageOfAliveTimeStabil {
		// Ratio of LongestTimeStable to the total run time, clamped to 0..1; e.g. 3 s out of 6 s
		// gives 0.5.
		get { return Mathf.Clamp(LongestTimeStable / _totalTime, 0f, 1f); }
	}

	public void Reset() {
		_currentAccelerationEvent = Input.GetAccelerationEvent(0);
		_currentCalib = _currentAccelerationEvent.acceleration;
		LongestTimeStable = 0f;
		StableCalib = LongestStableCalib = _currentCalib;
		_generalTimer = 0f;
		_totalTime = 0f;

		IsCurrentlyStabil = false;
		_hasBeenAborted = false;
		HasBeenStabilLongEnough = false;
	}

	public IEnumerator Start() {
		// A Stop issued before this coroutine starts is consumed here: the flag is cleared and the
		// coroutine ends after one frame without sampling.
		if (_hasBeenAborted) {
			_hasBeenAborted = false;
			yield return null;
		} else {
			while (_hasBeenAborted == false && !HasBeenStabilLongEnough) {
				DoCalib();
				yield return null;
			}
		}
	}

	public void Stop() {
		_hasBeenAborted = true;
	}

	private void DoCalib() {
		float deltaTime = RealTime.deltaTime;

		_totalTime += deltaTime;
		_generalTimer += deltaTime;
		//Calculate once every true second
		if (_generalTimer >= 1f/_updatesPerSecond) {
			_currentAccelerationEvent = Input.GetAccelerationEvent(0);
			_currentCalib = _currentAccelerationEvent.acceleration;
			LongestStableCalib = _currentCalib;
			LongestTimeStable = _totalTime;
		}
	}


	/// <summary>
	/// Calls to LOG, including evaluation of their argument, are omitted unless AUTOCALIB_DEBUG is
	/// defined where they are called.
	/// </summary>
	[Conditional("AUTOCALIB_DEBUG")]
	private static void LOG(string msg) {
		Debug.Log("AutoCalib => " + msg);
	}

}
