/*
 * Shows a rate-the-game prompt over the level menu and stores the player's answer in PreviewLabs
 * PlayerPrefs. Start either gathers each floor's medal counter into the hide list and opens the
 * prompt through a coroutine, or destroys the object. Either way it clears the static
 * _hasBeenInGame flag. The three answer methods write their keys and then share Close, which
 * flushes prefs, hides the prompt and reactivates the hidden objects.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using System.Collections.Generic;
public class Rate : MonoBehaviour
{
    public static bool        _hasBeenInGame = false;
    public LevelCollectionMenu   _menu;
    public List<GameObject>  _objectsToHide;

    void Start()
    {
		bool camefromInGame = false;
        if (camefromInGame)
        {
            _menu.floorExit(); // This is probably the safest to do since we can fade out during this 
            GameObject lvlSelMenu = GameObject.Find("LevelCollectionMenu");
		  if(lvlSelMenu == null)
				return;
		
		lvlSelMenu = lvlSelMenu.transform.Find("Building").gameObject;

            int counter = lvlSelMenu.transform.GetChildCount();
            string matchingName = "LevelCollectionFloor";
            Transform t;
            List<GameObject> objects = new List<GameObject>();
            for (int i = 0; i < counter; i++)
            {
                t = lvlSelMenu.transform.GetChild(i);
		
                // The length test rejects short names before StartsWith. A child named
                // LevelCollectionFloor2 passes and adds its "Medal counter" child.
                if (t.name.Length < matchingName.Length)
                    continue;
		
                if (t.name.StartsWith(matchingName) == true)
                {
                objects.Add(t.FindChild("Medal counter").gameObject);
                }
            }
	
            if (objects.Count > 0)
		  _objectsToHide.AddRange(objects);
            
            objects.Clear();
            objects = null;
            StartCoroutine(Open());
        }
		else
		{
			// Destroy takes effect at the end of the frame, so the flag reset below still runs.
			Destroy(gameObject);
		}
        _hasBeenInGame = false;
    }
	
	// WE first wait until we are in a safe position in the code to deactivate layers (otherwise Unity will crash)
    IEnumerator Open()
    {
        // Sorting is deferred until the end of the frame in which the prompt becomes active.
        yield return new WaitForSeconds(0.5f);
        if (_objectsToHide != null && _objectsToHide.Count > 0)
        {
            foreach (GameObject go in _objectsToHide)
            {
                if(go != null)
                    go.SetActiveRecursively(false);
            }
        }
        gameObject.SetActiveRecursively(true);
        yield return new WaitForEndOfFrame();
        SpriteLoader.sortDrawingOrder();
    }

    public void ClickedRate()
    {
        // Rate stores the current bundle version and resets the cleared-level counter. Not Now
        // only resets the counter, and Never stores "NEVER" instead of a version.
        PlayerPrefs.SetString("LastRateVersion", Version.bundleVersion);
        PlayerPrefs.SetInt("ClearedLevelsSinceLastRateQuestion", 0);
        Close();
    }

    public void ClickedNotNow()
    {
        PlayerPrefs.SetInt("ClearedLevelsSinceLastRateQuestion", 0);
        Close();
    }

    public void ClickedNever()
    {
        PlayerPrefs.SetString("LastRateVersion", "NEVER");
        Close();
    }

    void Close()
    {
        // Flushing first persists whichever answer was just written. Null entries in the hide list
        // are skipped when objects are reactivated.
        PlayerPrefs.Flush();
        gameObject.SetActiveRecursively(false);
        if (_objectsToHide != null && _objectsToHide.Count > 0)
        {
            foreach (GameObject go in _objectsToHide)
            {
                if (go == null)
                    continue;
                go.SetActiveRecursively(true);
            }
        }
    }
}
