/*
 * Awake sets the global Time.timeScale from the inspector value, then disables the component.
 */
using UnityEngine;

public class SetTimeScaleOnAwake : MonoBehaviour {

    public float _timeScale = 1f; 

	private void Awake() {
        Time.timeScale = _timeScale;
        enabled = false;
	}	
}
