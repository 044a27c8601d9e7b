/*
 * Publishes a per-frame time step that ignores Time.timeScale, updated by an instance's Update for
 * any code reading the static deltaTime.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float deltaTime
    {
        get
        {
            return _deltaTime;
        }
    }

    public void Start()
    {
        _lastTime = Time.realtimeSinceStartup;
    }

    public void Update()
    {
        float currentTime = Time.realtimeSinceStartup;

        if (Time.timeScale == 1f)
        {
            _deltaTime = Time.deltaTime;
        }
        else if (Time.timeScale == 0f)
        {
            _deltaTime = currentTime - _lastTime;
        }
        else
        {
            // Time.deltaTime is scaled, so dividing undoes it: at timeScale 0.5 a scaled 0.008
            // gives 0.016.
            _deltaTime = Time.deltaTime / Time.timeScale;
        }

        _lastTime = currentTime;
    }

    private static float _lastTime, _deltaTime;
}
