/*
 * Activates each listed GameObject at Awake, then disables this component.
 */
using UnityEngine;

public class ActivateOnAwake : MonoBehaviour
{
	public GameObject[]		_activateThese;
	
	private void Awake()
	{
		foreach(GameObject activateThis in _activateThese)
		{
			activateThis.SetActive(true);
		}
		
		enabled = false;
	}
}
