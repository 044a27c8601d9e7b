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
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}else{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		this.enabled = false;
	}
}
