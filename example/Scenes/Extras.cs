// The achievements hookup (title scene) and the other-titles menu (menu scene).
using UnityEngine;

public static partial class Scenes
{
	static void AddSocialHookup()
	{
	}

	static void AddOtherTitlesMenu()
	{
	}
}
