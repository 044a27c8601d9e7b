/*
 * Lets the player skip a level. For an uncleared level, a click costs SKIP_COST treasures, checked
 * against the saved "treasures" value, and saves the level through SaveSystem; a cleared level
 * skips for free. Without enough treasures, the buy-treasures button appears and this button
 * shakes. Moving on waits 0.7 s, then either fades and loads the next level or fades to the menu
 * when there is no next level.
 */
using System.Collections;
using PreviewLabs;
using UnityEngine;

public class SkipButton : ClickableButton {
	public const int SKIP_COST = 50;
	public SendMessageButton _buyTreasuresButton;
	public LevelUpdater _levelUpdater;
	public GameObject _priceTag;
	public TreasureCounter _treasureCounter;

	public float _errorShakeTime;
	public float _errorShakeFactor;

	private bool _levelCleared;
	private Vector3 _priceTagPosition;
	private Vector3 _position;
	private float _errorTimer;
	private bool _isClicked;

	public override void Clicked() {
		// _isClicked blocks repeated clicks once a skip is under way; OnEnable clears it.
		if (_isClicked) {
			return;
		}

		base.Clicked();
		int currentTreasures = PreviewLabs.PlayerPrefs.GetInt("treasures", 0);
		// E.g. with 30 treasures and an uncleared level the skip is refused; with 60 it deducts 50
		// through the treasure counter.
		if (currentTreasures < SKIP_COST && !_levelCleared) {
			if (!_buyTreasuresButton.gameObject.active) {
				_buyTreasuresButton.gameObject.SetActiveRecursively(true);
				SpriteLoader.sortDrawingOrder(true);
			}
			_errorTimer = _errorShakeTime;
		} else if (currentTreasures >= SKIP_COST || _levelCleared) { //then we can skip this level
			if (!_levelCleared) {
				_treasureCounter.Add(-SKIP_COST, true);
				SaveSystem.saveLevel(LevelUpdater._currentLevelCollectionKey, LevelUpdater.currentLevel,
				                     0,
				                     0, false, true);
			}
			_isClicked = true;
			StartCoroutine(GotoNextLevel());
		}
	}

	public override void Update() {
		base.Update();
		if (_errorTimer > 0f) {
			_errorTimer -= RealTime.deltaTime;
			// Shake offsets are random on both axes around the local position stored in Awake.
			transform.localPosition = _position + Vector3.up*Random.Range(-_errorShakeFactor, _errorShakeFactor) +
			                          Vector3.right*Random.Range(-_errorShakeFactor, _errorShakeFactor);
		} else {
			transform.localPosition = _position;
		}
	}

	private IEnumerator GotoNextLevel() {
		ButtonClicker.ignore = true;
		yield return new WaitForSeconds(0.7f);

		string nextLevel = LevelSelectMenu.getNextLevel(LevelUpdater.currentLevel);
		if (nextLevel != null) {
			Swipe.fadeOut();
			Time.timeScale = 1f;
			ClickableItem.ignore = true;
			ButtonClicker.ignore = true;
			StartCoroutine(delayedResponse(Swipe.fadeTime + 0.1f, nextLevel));
		} else {
			Transition.fadeOutToLevel("menu", true);
		}
	}

	private IEnumerator delayedResponse(float delay, string level) {
		yield return new WaitForSeconds(delay);
		_levelUpdater.init();
		LevelLoader.loadLevel(level, true);
		LevelUpdater.currentLevel++;
	}

	private void Awake() {
		_position = transform.localPosition;
		_priceTagPosition = _priceTag.transform.localPosition;
	}

	/// <summary>
	/// Runs each time the button is enabled, so the clicked flag, the buy button and the cleared
	/// state are refreshed for the current level.
	/// </summary>
	private void OnEnable() {
		_isClicked = false;
		_buyTreasuresButton.gameObject.SetActiveRecursively(false);
		_levelCleared = SaveSystem.getLevelIsCleared(LevelUpdater._currentLevelCollectionKey,
		                                             LevelUpdater.currentLevel);
		if (_levelCleared) {
			// A cleared level skips for free, so its price tag is moved 20 units up from the
			// stored position.
			_priceTag.transform.localPosition = _priceTagPosition + Vector3.up*20f;
		} else {
			_priceTag.transform.localPosition = _priceTagPosition;
		}
	}

	private void Start() {
		_priceTag.GetComponentInChildren<TextMesh>().text = SKIP_COST.ToString();
		_buyTreasuresButton.gameObject.SetActiveRecursively(false);
	}
}
