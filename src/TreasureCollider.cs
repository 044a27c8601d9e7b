/*
 * Forwards collisions and trigger contacts from a separate collider object to its Treasure,
 * dropping collisions with objects on the gui layer.
 */
using UnityEngine;

public class TreasureCollider : MonoBehaviour 
{
	public Treasure _treasure = null;
	
	public void OnCollisionEnter(Collision collision)
	{
		var otherLayer = LayerMask.LayerToName(collision.gameObject.layer).ToLower();
		var isGUILayer = string.Compare(otherLayer, "gui") == 0;
		
		if(isGUILayer)
			return;

		_treasure.OnCollisionEnter(collision);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		
		_treasure.OnTriggerEnter(other);
	}
}
