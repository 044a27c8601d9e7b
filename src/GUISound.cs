/*
 * Registers the default button and treasure sounds 0.2 s after an instance starts. It then
 * attaches a sound player to this object and hands it to ClickableButton. Because the static field
 * is then set, instances started after that skip registration.
 */
using System.Collections;
using PreviewLabs;
using UnityEngine;

public sealed class GUISound : MonoBehaviour {
	private static PlaysSoundsAdvanced _sound;

	private void Start() {
		if (_sound == null) {
			StartCoroutine(Register());
		}
	}

	private IEnumerator Register() {
		yield return new WaitForSeconds(0.2f);
		SoundManager.Instance.RegisterSound("GUI", "Button_Default", Resources.Load("Audio/GUI/Button_Default") as AudioClip);

		SoundManager.Instance.RegisterSound("treasure_collect", "01",
		                                    Resources.Load("Audio/Treasure/Collected01") as AudioClip);
		
		_sound = gameObject.AddComponent<PlaysSoundsAdvanced>();
		_sound._createAudioSource = true;
		_sound._soundType = PlaysSounds.SoundType.SFX;
		_sound.Init();
		_sound.SetEnabled(true);
		ClickableButton.SetGUIAudio(_sound);
	}
}
