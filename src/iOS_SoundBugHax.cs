/*
 * Start disables and then immediately destroys this component, leaving the GameObject in place.
 */
using UnityEngine;

public class iOS_SoundBugHax : MonoBehaviour 
{

    public void Start() {
        enabled = false;
	    DestroyImmediate(this);
	}
	
}
