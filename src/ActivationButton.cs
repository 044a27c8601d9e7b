/*
 * Toggles two groups of scene objects on click. Normally the first group follows a flipped on/off
 * flag and the second group takes the opposite state. When _toggleIndividually is set, every
 * object in both arrays inverts its own active state instead.
 */
using UnityEngine;

public class ActivationButton : ClickableButton {
	public GameObject[] _gameObjectsToActivate;
	public GameObject[] _gameObjectsToDeActivate;
	public bool _isActive;
	public bool _toggleIndividually;

	public override void Clicked() {
		// Clicks in the first 0.8 seconds after a level loads are dropped before the base click
		// handling runs.
		if (Time.timeSinceLevelLoad < 0.8f) {
			return;
		}
		base.Clicked();
		_isActive = !_isActive;
		if (_gameObjectsToActivate != null && _gameObjectsToActivate.Length > 0) {
			for (int i = 0; i < _gameObjectsToActivate.Length; i++) {
				GameObject o = _gameObjectsToActivate[i];
				if (_toggleIndividually) {
					o.SetActiveRecursively(!o.active);
				} else {
					o.SetActiveRecursively(_isActive);
				}
			}
		}
		if (_gameObjectsToDeActivate != null && _gameObjectsToDeActivate.Length > 0) {
			for (int i = 0; i < _gameObjectsToDeActivate.Length; i++) {
				GameObject o = _gameObjectsToDeActivate[i];
				if (_toggleIndividually) {
					o.SetActiveRecursively(!o.active);
				} else {
					o.SetActiveRecursively(!_isActive);
				}
			}
		}
	}
}
