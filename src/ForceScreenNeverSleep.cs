/*
 * Stops the screen from sleeping once the scene loads, then disables itself.
 */
using System.Threading;
using UnityEngine;

public sealed class ForceScreenNeverSleep : MonoBehaviour
{
	public void Awake(){
		Screen.sleepTimeout = SleepTimeout.NeverSleep; // NEVER sleep (thanks to the kids complaining)
		Thread.Sleep(0);
		enabled = false;
	}
}
