/*
 * Drives the failure sequence. activate saves and disables pausing, enters slow motion and starts
 * a timeline measured in real seconds from _startTime. Update follows that timeline: it zooms the
 * main camera toward the point of interest, holds, and zooms back out. It then ends slow motion
 * and shows the dialog along with the treasure counter, sound and a shaking caption. Holding the
 * mouse shortens the hold phase. OnDisable closes the counter, hides the dialog and marker, stops
 * sound and restores the saved pause flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class FailureScreen : MonoBehaviour {
	public Vector3 _showingPosition;
	public FadeInOutSprite _failureMarker;
	public GameObject _failureDialog;
	public Transform _failureCaption;
	public TreasureCounter _treasureCounter;
	public LevelUpdater _levelUpdater;

	public float _maxZoom = -2f;
	public float _zoomTime = 1f;
	public float _zoomPause = 2f;
	public float _failureCaptionShakeTime = 0.5f;

	public float _slowMotionTimeScale;
	private float _slowMotionFixedTimeScale;

	private float _timer;
	private float _startTime;
	private PlaysSoundsAdvanced _playsSoundScript;

	private int _treasuresCollected;
	private bool _rememberPauseFlag;

	private Vector3 _zoomInPosition;
	private Vector3 _cameraDefaultPosition;
	private bool _speedUpProcess;

	private Vector3 _captionPosition;
	private float _captionShakeTimer;

	private void Awake() {
		_captionPosition = _failureCaption.position;
	}

	public void activate(int treasuresCollected, Vector3 positionOfInterest, bool slowMotion = true) {
		_speedUpProcess = false;
		_rememberPauseFlag = Pause.isPausable;
		Pause.isPausable = false;
		transform.localPosition = _showingPosition;
		_treasuresCollected = treasuresCollected;
		_zoomInPosition = positionOfInterest;
		_cameraDefaultPosition = Camera.main.transform.position;
		_levelUpdater.ToggleSlowMusic(true);

		gameObject.active = true;
		if (slowMotion) {
			Time.timeScale = _slowMotionTimeScale;
			// The physics step shrinks in proportion to the time scale; e.g. a scale of 0.25 and a
			// default step of 0.02 give 0.005.
			Time.fixedDeltaTime = LevelUpdater._defaultFixedTimeScale * _slowMotionTimeScale;
		}
		_startTime = Time.realtimeSinceStartup;

		_playsSoundScript = gameObject.GetComponent<PlaysSoundsAdvanced>();
		if (_playsSoundScript == null) {
			Debug.LogError("Failure Screen failed to find it's PlaysSoundsAdvanced-script !");
		} else {
			_playsSoundScript.StopSound();
		}

		_failureDialog.SetActiveRecursively(false);
	}

	public void activate(Vector3 positionOfCollision, int treasuresCollected) {
		activate(treasuresCollected, positionOfCollision, true);
		StartCoroutine(showPositionOfCollision(positionOfCollision));
	}

	private IEnumerator showPositionOfCollision(Vector3 positionOfCollision) {
		// WaitForSeconds counts scaled time, so multiplying by the slow-motion scale makes the
		// marker appear after about 0.5 real seconds.
		yield return new WaitForSeconds(0.5f * _slowMotionTimeScale);
		_failureMarker.show(positionOfCollision);
	}

	public void Update() {
		if (!gameObject.active) {
			return;
		}
		//Shaky-shake shaking..
		_captionShakeTimer -= RealTime.deltaTime;
		if (_captionShakeTimer > 0f) {
			_failureCaption.position = _captionPosition + Vector3.up*UnityEngine.Random.Range(-0.1f, 0.1f) + Vector3.right*UnityEngine.Random.Range(-0.1f, 0.1f);
		}


		// Elapsed real time since activate, unaffected by the slow-motion time scale.
		_timer = Time.realtimeSinceStartup - _startTime;

		if (Input.GetMouseButton(0)) {//down or up, doesn't matter
			_speedUpProcess = true;
		}

		//If the player has clicked during the zoom in/out/pause process, then we skip the rest of the zoom, not the FAILURE process
		if (_speedUpProcess) {
			float zoomOutStartTime = _zoomPause + _zoomTime;
			// Moving _startTime back jumps the timer to the end of the hold; e.g. with a 1 s zoom
			// and a 2 s pause, a timer at 1.5 s moves the start 1.5 s earlier, so the timer reads
			// 3 s and zoom-out begins.
			if (_timer < zoomOutStartTime && _timer > _zoomTime) {
				_startTime -= zoomOutStartTime - _timer;
			}
		}


		// After the full zoom-in, hold and zoom-out span (4 s with the defaults), slow motion
		// ends; the dialog is shown here only when the player skipped.
		if (_timer > _zoomTime*2 + _zoomPause) {
			StopSlowmotion();
			//If we are here because of the player skipping a part of the failurescreen, then show the failure caption
			if (_speedUpProcess) {
				ShowDialog();
				_timer = 0f;
			}
		}
		// Otherwise the dialog waits for the marker's end time; resetting _timer also makes
		// UpdateZoom below use a zoom value of zero for this frame.
		if (_timer > _failureMarker._endTime) {
			ShowDialog();
			StopSlowmotion();
			_timer = 0f;
		}

		UpdateZoom();
	}

	private void ShowDialog() {
		// The guard ensures that repeated calls from Update trigger the sound, treasure display
		// and draw-order sort only once.
		if (_failureDialog.active) {
			return;
		}
		_captionShakeTimer = _failureCaptionShakeTime;
		_levelUpdater.ToggleSlowMusic(false);
		_failureDialog.SetActiveRecursively(true);
		if (_playsSoundScript != null) {
			_playsSoundScript.PlayRandomSound("gui_fail", true, false);
		}
		_treasureCounter.ShowAndAdd(_treasuresCollected, false);
		SpriteLoader.sortDrawingOrder(true);
	}

	private void StopSlowmotion() {
		_levelUpdater.ToggleSlowMusic(false);
		if (Time.timeScale != 1f) {
			Time.timeScale = 1f;
			Time.fixedDeltaTime = LevelUpdater._defaultFixedTimeScale;
		}
	}

	private void UpdateZoom() {
		float defaultSize = 5f;
		float zoomValue = 0f;

		// Ease-out zoom in, then a hold at full zoom, then ease-in zoom out; e.g. half way through
		// zoom-in, 1 - 0.5² gives 0.75, and half way through zoom-out, 0.5² gives 0.25.
		if (_timer < _zoomTime) {
			zoomValue = 1 - _timer/_zoomTime;
			zoomValue *= zoomValue;
			zoomValue = 1 - zoomValue;
		} else {
			if (_timer < _zoomPause + _zoomTime) {
				zoomValue = 1f;
			} else {
				if (_timer < _zoomPause + _zoomTime*2) {
					zoomValue = 1 - ((_timer - (_zoomPause + _zoomTime))/_zoomTime);
					zoomValue *= zoomValue;
				}
			}
		}

		// Orthographic size goes from 5 toward 5 + _maxZoom (3 with the default -2), while the
		// camera moves at most half way toward the point of interest and keeps its own z.
		Camera.main.orthographicSize = defaultSize + zoomValue*_maxZoom;
		_zoomInPosition.z = _cameraDefaultPosition.z;
		Vector3 pos = (_zoomInPosition - _cameraDefaultPosition);
		Camera.main.transform.position = (_cameraDefaultPosition + pos*zoomValue*0.5f);

		//Lets cancel the camera shake while we are at it!
		CameraShake.StopShake();
	}

	public void OnDisable() {
		if (_treasureCounter != null) {
			_treasureCounter.Close();
		}
		if (_failureDialog) {
			_failureDialog.active = false;
		}
		if (_failureMarker) {
			_failureMarker.gameObject.active = false;
		}
		if (_playsSoundScript != null) {
			_playsSoundScript.StopSound();
		}
		// Restores the pausable state that activate saved before turning pausing off.
		Pause.isPausable = _rememberPauseFlag;
		_timer = 0f;
	}

	public void BuyTreasuresClicked() {
		ShopMenu.FocusOnFirstShow("treasurepack");
		Transition.fadeOutToLevel("shop", true);
	}
}
