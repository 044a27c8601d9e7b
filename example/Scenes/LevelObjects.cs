// The level objects' prefabs: the basic types every level holds.
using UnityEngine;

public static partial class Scenes
{
	static Transform BasicPrefab(LevelObjectType type)
	{
		return null;
	}
}
