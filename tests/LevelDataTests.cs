// The generated level data and sprite sheets (issue 3): every level of the six floors loads through
// LevelLoader into its objects, and a level's sprites are made through SpriteLoader.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
	const string Expected = "BLOCK:1 PLAYER:1 DAMSEL:1 SOLID:4 TREASURE:1 LEVEL_COLLISION_GRAPHICS:1 WALLPAPER:1";

	static LevelObject[] LoadInGameScene(string level)
	{
		LevelLoader.loadLevel(level);
		Engine.Step();
		return (LevelObject[])Object.FindObjectsOfType(typeof(LevelObject));
	}

	static void StartGameScene()
	{
		LevelLoader._levelToLoad = string.Empty;
		new Host(TextWriter.Null, Harness.NewDataFolder(), null).Start("game");
	}

	[Fact]
	public void EveryLevelOfTheSixFloorsLoadsIntoItsObjects()
	{
		StartGameScene();
		int levels = 0;
		for (int f = 0; f < GeneratedLevelCollectionXml._files.Length; f++)
		{
			var floor = new LevelCollection(GeneratedLevelCollectionXml.xmlDocuments[f], GeneratedLevelCollectionXml._files[f]);
			for (int i = 0; i < floor.levelsCount; i++, levels++)
			{
				string name = floor.getLevelName(i) + ".xml";
				string counts = string.Join(" ", LoadInGameScene(name).GroupBy(o => o._type).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Count()));
				Assert.True(counts == Expected, name + ": " + counts);
			}
		}
		Assert.Equal(165, levels);
	}

	[Fact]
	public void ALevelsObjectsGetTheirSpritesThroughTheSpriteLoader()
	{
		StartGameScene();
		LevelObject[] objects = LoadInGameScene("A003.xml");
		var clients = Object.FindObjectsOfType(typeof(SpriteManager)).Cast<SpriteManager>().SelectMany(m => m.sprites).Select(s => s.client).ToList();
		foreach (LevelObjectType type in new[] { LevelObjectType.PLAYER, LevelObjectType.DAMSEL, LevelObjectType.BLOCK, LevelObjectType.TREASURE, LevelObjectType.WALLPAPER })
		{
			Transform root = objects.First(o => o._type == type).transform;
			Assert.True(clients.Any(c => c != null && c.transform.IsChildOf(root)), type + " has no sprite");
		}
	}
}
