// The level objects' prefabs: the other types.
using UnityEngine;

public static partial class Scenes
{
	static Transform MorePrefab(LevelObjectType type)
	{
		return null;
	}
}
