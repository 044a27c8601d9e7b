/*
 * Calls SpriteLoader.sortDrawingOrder(false) at the lifecycle points chosen by WHEN.
 */
using UnityEngine;

public sealed class ForceSortSpritesOnce : DoStuffOnce
{
	protected override void DoStuffOnceExecute ()
	{
		SpriteLoader.sortDrawingOrder(false);
	}
}
