/*
 * Awake destroys the GameObject when its lite flag equals Version.lite.
 */
using UnityEngine;

public class DestroyWithVersion : MonoBehaviour {

    public bool lite;

	void Awake() {
        if (Version.lite == lite) {
            Destroy(gameObject);
        }
	}
}
