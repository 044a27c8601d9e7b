/*
 * Closes on any mouse press: it broadcasts a close event, destroys its object, then invokes
 * OnDestroy.
 */
using System;
using UnityEngine;

public class HelpScreen : MonoBehaviour {
	public Action OnDestroy;

	protected virtual void Update() {
		if (Input.GetMouseButtonDown(0)) {
			destroy();
		}
	}

	protected void destroy() {
		Messenger.Broadcast("HELP_SCREEN_CLOSED_EVENT");
		Destroy(gameObject);
		if (OnDestroy != null) {
			OnDestroy();
		}
	}
}
