/*
 * Keeps the screen awake when the saved controlMethod flag is true or unset, and otherwise
 * restores system sleep.
 */
using UnityEngine;
using PreviewLabs;

public sealed class ScreenSleepInit : MonoBehaviour
{
	public void Start ()
	{
		if(PreviewLabs.PlayerPrefs.GetBool("controlMethod",true)){
			Screen.sleepTimeout = -1; // SleepTimeout.NeverSleep
		}else{
			Screen.sleepTimeout = -2; // SleepTimeout.SystemSetting
		}
		this.enabled = false;
	}
}
