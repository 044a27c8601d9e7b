/*
 * After WaitSecs seconds, never fewer than one, hands screen sleep back to the system setting.
 */
using System.Collections;
using UnityEngine;

public sealed class ScreenSleepReset : MonoBehaviour
{
	public float WaitSecs = 10.0f;

	public void Awake ()
	{
	
		if (WaitSecs < 1) {
			WaitSecs = 1;	
		}
	}

	public IEnumerator Start ()
	{
		yield return new WaitForSeconds(WaitSecs);
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
