/*
 * Opens URL in the system browser when selected, ignoring an empty or null URL.
 */
using System;
using UnityEngine;

public class BrowserOpener : ClickableItem {
	public String URL = string.Empty;

	protected override void select() {
		if (string.IsNullOrEmpty(URL)) {
			return;
		}

		Application.OpenURL(URL);
	}
}
