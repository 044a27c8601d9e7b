/*
 * Plays a floor-clear cutscene driven by frame time. FloorClearScreen advances a timer through
 * _keyframeTimes and, on each new key, passes the key index to every child CutsceneMovingObject.
 * Each object then moves between keyframe targets by the fraction of the current interval elapsed
 * and spins at that key's rotation speed. Entering key 1 shakes the camera and starts the
 * background star growing. At 5 s two captions squash in one after the other, each with a shake. A
 * click or reaching _gotoMenuAtTime disables the screen and fades to the menu.
 */
using PreviewLabs;
using UnityEngine;

/// <summary>
/// Per-key settings, serializable so arrays of them can be edited on a component in the Unity
/// inspector.
/// </summary>
[System.Serializable]
public class CutSceneObjectInfo {
	public Vector2 _targetPosition;
	public float _rotationSpeed;
	public bool _visibility = true; //If the object should or should not be visible in the next interval
}

public class CutsceneMovingObject : MonoBehaviour {
	public CutSceneObjectInfo[] _keyframes;

	private Vector3 _currentStartPosition;
	private Vector3 _currentTargetPosition;
	private float _currentRotationSpeed; //rotation speed of the asteroids
	private EasySprite _sprite;

	public void Start() {
		_sprite = GetComponent<EasySprite>();
		_sprite.initSprite(_sprite.getSpriteName());

		// Key 0 is the start pose and key 1 the first target; with fewer keys the object stays at
		// its first key or at its current position.
		if (_keyframes.Length > 0) {
			_currentStartPosition = _keyframes[0]._targetPosition;
			_sprite.setShowing(_keyframes[0]._visibility);
		} else {
			_currentStartPosition = transform.position;
		}

		if (_keyframes.Length > 1) {
			_currentTargetPosition = _keyframes[1]._targetPosition;
		} else {
			_currentTargetPosition = _currentStartPosition;
		}
	}

	public void updateObject(float alphaBetweenKeys) {
		alphaBetweenKeys = Mathf.Clamp01(alphaBetweenKeys);
		Vector3 difference = _currentTargetPosition - _currentStartPosition;
		Vector3 pos = transform.position;
		// Only x and y are interpolated and z keeps the transform's value; e.g. alpha 0.5 between
		// (0,0) and (4,2) gives (2,1).
		pos.x = _currentStartPosition.x + difference.x*alphaBetweenKeys;
		pos.y = _currentStartPosition.y + difference.y*alphaBetweenKeys;
		transform.position = pos;
		transform.Rotate(0f, 0f, _currentRotationSpeed*RealTime.deltaTime);
	}

	public void SetNextKey(int index) {
		// The index is clamped so the last key targets itself; each new interval starts from the
		// previous target, while visibility and rotation come from the key just reached.
		int nextKeyIndex = index + 1;
		if (nextKeyIndex >= _keyframes.Length) {
			nextKeyIndex = _keyframes.Length - 1;
		}

		_currentStartPosition = _currentTargetPosition;
		_currentTargetPosition = _keyframes[nextKeyIndex]._targetPosition;
		_sprite.setShowing(_keyframes[index]._visibility);
		_currentRotationSpeed = _keyframes[index]._rotationSpeed;
	}
}

public class FloorClearScreen : MonoBehaviour {
	public PlaysSounds _soundPlayer;
	public float[] _keyframeTimes;
	public float _gotoMenuAtTime = 15f;

	public GameObject _bgStar;
	public GameObject _floorCaption;
	public GameObject _clearCaption;

	private CutsceneMovingObject[] _cutsceneMovingObjects;
	private float _lastKeyFrameTime;
	private int _nextKeyframe;
	private float _timer;
	private float _bgTimer;
	private float _bgTimerMax = 5f;
	private float _bgStartSize = 1f;
	private float _captionTimer;

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			next();
		}

		float prevTimer = _timer;
		_timer += RealTime.deltaTime;
		updateKeyframes();

		if (_bgTimer > 0f) {
			_bgTimer -= RealTime.deltaTime;
			// The star grows linearly from _bgStartSize at 0.05 per second and stops growing near
			// 1.25 once the 5 s timer runs out.
			float scale = _bgStartSize + (_bgTimerMax - _bgTimer)*0.05f;
			_bgStar.transform.localScale = Vector3.one*scale;
		}

		if (_captionTimer > 0f) {
			updateCaption();
		}

		float startCaptionSceneTime = 5f;
		// Comparing the previous and current timer starts the captions once, on the frame that
		// crosses 5 s.
		if (_timer >= startCaptionSceneTime && prevTimer < startCaptionSceneTime) {
			startCaptionDisplaying();
		}

		if (_timer >= _gotoMenuAtTime) {
			next();
		}
	}

	private void Start() {
		_cutsceneMovingObjects = GetComponentsInChildren<CutsceneMovingObject>(true);
		_bgStar.transform.localScale = Vector3.zero;
		_floorCaption.transform.localScale = Vector3.zero;
		_clearCaption.transform.localScale = Vector3.zero;
		
		if (_soundPlayer != null) {
			SoundManager.Instance.RegisterSound("floorclear", "floorclear",
			                                    Resources.Load("Audio/Sucess/floorClear") as AudioClip);
			_soundPlayer.PlaySound();
		}
	}

	private void updateKeyframes() {
		bool keyUpdated = false;
		// At most one key is passed per frame and the index never moves past the last key;
		// _lastKeyFrameTime marks the start of the new interval.
		if (_timer > _keyframeTimes[_nextKeyframe] && _nextKeyframe < _keyframeTimes.Length - 1) {
			_lastKeyFrameTime = _keyframeTimes[_nextKeyframe];
			nextKeyFrame();
			keyUpdated = true;
		}
		updateObjects(keyUpdated);
	}

	private void nextKeyFrame() {
		_nextKeyframe++;
		switch (_nextKeyframe) {
			case 1:
				//The asteroid hits the planet!! (BOOM)
				CameraShake.StartShake(Camera.main, 0.3f, 0.2f, 0.2f);
				_bgTimer = _bgTimerMax;
				break;
		}
	}

	private void startCaptionDisplaying() {
		// A small positive value makes the check in Update start calling updateCaption from the
		// next frame.
		_captionTimer = 0.01f;
		CameraShake.StartShake(Camera.main, 0.2f, 0.2f, 0.2f);
	}

	private void updateCaption() {
		float prevTimer = _captionTimer;
		_captionTimer += RealTime.deltaTime;

		float scaleChangeTime = 0.3f;
		float pauseTime = scaleChangeTime;
		// The first caption shrinks from double width to normal over 0.3 s; the second starts at
		// 0.7 s and does the same over the next 0.3 s, staying at zero scale until then.
		float secondStartTimer = pauseTime + 0.4f;

		//First caption
		if (_captionTimer < secondStartTimer) {
			float alpha = Mathf.Clamp01(_captionTimer/pauseTime);
			alpha = 1 - alpha;
			Vector3 scale = Vector3.one;
			scale.x = 1f + alpha;
			_floorCaption.transform.localScale = scale;
		} else {
			// Crossing 0.7 s snaps the first caption to normal size and shakes the camera once.
			if (prevTimer < secondStartTimer) {
				_floorCaption.transform.localScale = Vector3.one;
				CameraShake.StartShake(Camera.main, 0.2f, 0.2f, 0.2f);
			}

			//Second caption
			float secondEndTimer = secondStartTimer + scaleChangeTime;
			float alpha = Mathf.Clamp01((_captionTimer - secondStartTimer)/(secondEndTimer - secondStartTimer));
			alpha = 1 - alpha;
			Vector3 scale = Vector3.one;
			scale.x = 1f + alpha;
			_clearCaption.transform.localScale = scale;
		}
	}

	private void updateObjects(bool updateKeyframe) {
		float currentKeyframeTime = _keyframeTimes[_nextKeyframe];
		float numerator = _timer - _lastKeyFrameTime;
		float div = currentKeyframeTime - _lastKeyFrameTime;
		float alpha = 1f;
		// Alpha is the elapsed fraction of the interval, kept at 1 once the key time passes or
		// when the interval is empty; e.g. an interval from 2 s to 4 s at 3 s gives 0.5.
		if (numerator < div && div != 0f) {
			alpha = numerator/div;
		}

		foreach (CutsceneMovingObject obj in _cutsceneMovingObjects) {
			if (updateKeyframe) {
				obj.SetNextKey(_nextKeyframe);
			}
			obj.updateObject(alpha);
		}
	}

	private void next() {
		// Disabling the component stops Update, so neither the click nor the menu timer can start
		// the fade a second time.
		enabled = false;
		Transition.fadeOutToLevel("menu", true);
	}
}
