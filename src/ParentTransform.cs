/*
 * Mirrors this component's enabled state onto every descendant GameObject, recursively. Each
 * descendant's own active flag is overwritten, so enabling reactivates children that were inactive
 * before.
 */
using UnityEngine;

public class ParentTransform : MonoBehaviour 
{
	//since the sceneelement it controls doesn't car if it's OnEnabled,
	//we just want to show/hide the childTransform-folder by checking if it's enabled
	//via OnEnabled/OnDisabled, since that enables/disables this script.
	private void toggleChildren(Transform parent, bool isActive)
	{
		foreach(Transform t in parent)
		{
			t.gameObject.active = isActive;
			if(t.childCount > 0)
			{
				toggleChildren(t, isActive);
			}
		}
	}
	
	public void OnEnable()
	{
		toggleChildren(transform, true);
	}
	
	public void OnDisable()
	{
		toggleChildren(transform, false);
	}
}
