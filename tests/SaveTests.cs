// Rule tests of the kept progress (J12): floors and level saves survive a new start of the program.
using System.Linq;
using Xunit;

public class SaveTests
{
	[Fact]
	public void LiteBuildListsTheLiteFloorAndBoughtFloorsAfterAReload()
	{
		Harness.FreshEngine();
		LevelCollectionManager.Instance.ReloadCollections();
		Assert.Equal(new[] { "liteFloor1" }, LevelCollectionManager.Instance.GetLoadedFloors().Select(f => f.fileName));

		PreviewLabs.PlayerPrefs.SetString("nonStandardCollections", "floor2|floor1");
		PreviewLabs.PlayerPrefs.Flush();
		PreviewLabs.PlayerPrefs.Reload();
		LevelCollectionManager.Instance.ReloadCollections();
		Assert.Equal(new[] { "liteFloor1", "floor1", "floor2" }, LevelCollectionManager.Instance.GetLoadedFloors().Select(f => f.fileName));
	}

	[Fact]
	public void ASavedLevelReadsBackItsGradeAndHighScoreAfterARestart()
	{
		string data = Harness.FreshEngine();
		SaveSystem.saveLevel("liteFloor1", 2, 1500, 2, true);

		var restart = new Restart(data);
		restart.Call("SaveSystem", "loadFromDisk", "liteFloor1");
		Assert.Equal(2, restart.Call("SaveSystem", "getGrade", "liteFloor1", 2));
		Assert.Equal(1500, restart.Call("SaveSystem", "getHighScore", "liteFloor1", 2));
		Assert.Equal(true, restart.Call("SaveSystem", "getLevelIsCleared", "liteFloor1", 2));
		Assert.Equal(true, restart.Call("SaveSystem", "getSpecialCondMet", "liteFloor1", 2));
		Assert.Equal(false, restart.Call("SaveSystem", "getLevelIsCleared", "liteFloor1", 1));
	}
}
