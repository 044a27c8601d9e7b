/*
 * Awake moves the object to a fixed world position, then the component disables itself.
 */
using UnityEngine;

public class SetPositionAtAwake : MonoBehaviour
{
    public Vector3 _position;

    public void Awake ( ) {
        transform.position = _position;
        enabled = false;
    }

}
