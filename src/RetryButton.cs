/*
 * Restarts the current level. On click it pauses player input, fades out the swipe, hides the
 * listed objects, restores normal time and blocks further clicks. After the fade time plus 0.1 s,
 * it reinitialises the level updater, saves and reloads the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RetryButton : ClickableButton {
	public LevelUpdater _levelUpdater;

	public List<GameObject> _haxObjectsToHideFromSwipe;

	public override void Clicked() {
		PauseAllPlayers();
		base.Clicked();
		Swipe.fadeOut();

		if (_haxObjectsToHideFromSwipe != null && _haxObjectsToHideFromSwipe.Count > 0) {
			foreach (GameObject go in _haxObjectsToHideFromSwipe) {
				if (go != null) {
					go.SetActiveRecursively(false);
				}
			}
		}

		Time.timeScale = 1f;
		ClickableItem.ignore = true;
		ButtonClicker.ignore = true;
		StartCoroutine(delayedResponse(Swipe.fadeTime + 0.1f));
	}

	private IEnumerator delayedResponse(float delay) {
		yield return new WaitForSeconds(delay);
		_levelUpdater.init();
		SaveSystem.saveToDisk();
		LevelLoader.reloadLevel();
	}

	private static void PauseAllPlayers() {
		// Each JumpPlayer found in the scene gets its input paused with a value of 1.
		JumpPlayer[] scriptsToPause = FindSceneObjectsOfType(typeof(JumpPlayer)) as JumpPlayer[];
		if (scriptsToPause != null && scriptsToPause.Length > 0) {
			foreach (JumpPlayer s in scriptsToPause) {
				s.PauseInput(1f);
			}
		}
	}
}
