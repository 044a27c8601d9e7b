// The TitleScreen scene.
using UnityEngine;

public static partial class Scenes
{
	static void TitleScreen()
	{
		Common();
	}
}
