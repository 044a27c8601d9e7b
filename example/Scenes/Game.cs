// The game scene: the level loader with a prefab for each level object type, and the screens and
// players that a level uses.
using System;
using UnityEngine;

public static partial class Scenes
{
	static void Game()
	{
		Common();
		GameObject loader = Obj("LevelLoader");
		var types = (LevelObjectType[])Enum.GetValues(typeof(LevelObjectType));
		var prefabs = new Transform[types.Length];
		for (int i = 0; i < types.Length; i++)
			prefabs[i] = BasicPrefab(types[i]) ?? MorePrefab(types[i]);
		Add<LevelLoader>(loader, l =>
		{
			l._typeIndices = types;
			l._prefabsForTypesIndices = prefabs;
		});
	}
}
