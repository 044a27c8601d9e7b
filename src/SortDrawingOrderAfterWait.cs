/*
 * Waits the set number of LateUpdate frames, sorts all sprite drawing orders once, then disables
 * itself.
 */
using UnityEngine;

public class SortDrawingOrderAfterWait : MonoBehaviour 
{
	public int _numberOfTicksToWait;

	private int _tick;

	void LateUpdate()
	{
		if(_tick >= _numberOfTicksToWait)
		{
			SpriteLoader.sortDrawingOrder();
			enabled = false;
			_tick = 0;
		}
		else
		{
			_tick++;
		}
	}
}
