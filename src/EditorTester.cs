/*
 * Sets a static testing flag at Awake when any LevelObject exists in the loaded scene.
 */
using UnityEngine;

public class EditorTester : MonoBehaviour 
{
    public LevelSelectMenu _levelSelectMenu;

    public static bool _testing;

    private void Awake()
    {
        if (FindObjectOfType(typeof(LevelObject)) as LevelObject != null)
            _testing = true;
    }

}
