// Tests of the game scene, played through the example's commands on
// the lite floor: level 0 opens with the introduction help screen, level 1 has none. Both hold walls, a
// block, a treasure, the damsel and the player; par 1.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	const string Level0 = "--level liteFloor1:0", Level1 = "--level liteFloor1:1";

	/// <summary>What each `show` printed, in order (each block ends with its gravity line), with the log lines between.</summary>
	static string[] Shows(string output)
	{
		var shows = new System.Collections.Generic.List<string>();
		string block = "";
		foreach (string line in output.Split('\n'))
		{
			block += line + "\n";
			if (line.StartsWith("gravity ("))
			{
				shows.Add(block);
				block = "";
			}
		}
		return shows.ToArray();
	}

	/// <summary>A fresh data folder holding saved prefs, as an earlier run would leave them.</summary>
	static string SavedPrefs(params string[] lines)
	{
		string data = Harness.NewDataFolder();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), string.Join("\n", lines) + "\n");
		return data;
	}

	static void NoExceptions(string output)
	{
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheLevelIsCreatedThenHelpGetReadyAndTauntAndThePlayerIsEnabledAtTheStart()
	{
		string output = Harness.Play(SavedPrefs("i\ttreasures\t40"), Level0, "wait 1", "show", "click HelpScreen_introduction(Clone)",
			"click Damsel(Clone)", "wait 1", "show", "wait 0.6", "show", "wait 1", "show", "click Damsel(Clone)", "show");
		NoExceptions(output);
		string[] shows = Shows(output);
		Assert.Equal(5, shows.Length);
		foreach (string line in new[] { "Player(Clone) (-4.5, -3.5)", "Damsel(Clone) (4.5, -3.5)", "Block(Clone) (-6, -3.5) sprite=squareBlock",
			"Treasure(Clone) (0, -3.5)", "Solid(Clone) (7, 0)", "LevelGraphics(Clone) (0, 0) sprite=solidEverdear",
			"Wallpaper(Clone) (0, 0) sprite=wallpaperBack sprite=wallpaperEverdear", "HelpScreen_introduction(Clone)/Topic (0, 0) text=\"introduction\"" })
			Assert.Contains(line, shows[0]);
		Assert.Contains("sound Audio/getready on GetReady", shows[1]);
		Assert.Contains("GetReady (0, 0)", shows[1]);
		Assert.Contains("Taunt/Text (0, 2.5) text=\"Only 10 more treasures until next skip amount!\"", shows[2]);
		Assert.DoesNotContain("PauseButton", shows[2]);
		Assert.Contains("PauseButton (6.7, 4.3)", shows[3]);
		Assert.Contains("ParDisplay/Par (0.5, 4.38) text=\"1\"", shows[3]);
		Assert.DoesNotContain("Audio/Player/Jump", string.Concat(shows.Take(4)));
		Assert.Contains("sound Audio/Player/Jump", shows[4]);
		Assert.Contains("ParDisplay/Jumps (-0.5, 4.38) text=\"1\"", shows[4]);

		// In-process, as the example sets no percent offset: 10% down from the top stays one unit down when placed again.
		Harness.FreshEngine();
		Engine.RegisterScene("edge", () => { Scenes.MainCamera(); Scenes.Add<PositionPixelsFromEdge>(Scenes.Obj("Edge"), p =>
			{ p.YAlign = PositionPixelsFromEdge.YAlignment.TOP; p.OffsetInPercent = true; p.Offset = new Vector2(0f, -10f); }); });
		Engine.LoadScene("edge");
		Engine.Step();
		((PositionPixelsFromEdge)Object.FindObjectOfType(typeof(PositionPixelsFromEdge))).SetToScreenPosition();
		Assert.Equal(4f, GameObject.Find("Edge").transform.position.y, 3);
	}

	[Fact]
	public void ATapJumpsAWallKnocksBackTiltIsCalibratedASwipeJumpsAndADrawnDragSetsGravity()
	{
		string output = Harness.Play(Harness.NewDataFolder(), Level1,
			"tilt -0.5 0 -0.8", "wait 3", "click Block(Clone)", "wait 0.1", "show", "drag -4.5 -3.5 -6.5 -3.5", "wait 0.1",
			"touch Player(Clone) Solid(Clone)#3", "show", "click PauseButton", "click Retry", "wait 3", "tilt -0.2 0 -0.8", "show",
			"tilt -0.5 -0.8 -0.6", "show");
		NoExceptions(output);
		string[] shows = Shows(output);
		Assert.Contains("ParDisplay/Jumps (-0.5, 4.38) text=\"1\"", shows[0]);
		Assert.Contains("Player(Clone)/Sprite (-4.5, -3.5) sprite=? anim=flying", shows[0]);
		Assert.Contains("ParDisplay/Jumps (-0.5, 4.38) text=\"2\"", shows[1]); // a swipe jumps in flight, where a tap does not
		Assert.Contains("sound Audio/Player/HitWall01 on Player(Clone)", shows[1]);
		Assert.Contains("Player(Clone)/Sprite (-4.5, -3.5) sprite=? anim=knockBack", shows[1]);
		// The retry's ready phase calibrates (the first one did not: the tumbler, off until the level starts, had not yet
		// read the control method); the calibration (x -0.5) turns x -0.2 into a tilt upwards.
		Assert.Contains("gravity (0, 9.81)", shows[2]);
		Assert.Contains("gravity (9.81, 0)", shows[3]);

		string drawn = Harness.Play(SavedPrefs("b\tcontrolMethod\t0"), Level1, "wait 3", "show", "drag 0 0 0 3", "show");
		NoExceptions(drawn);
		Assert.Contains("gravity (0, -9.81)", Shows(drawn)[0]);
		Assert.Contains("gravity (0, 9.81)", Shows(drawn)[1]);
		Assert.Contains("ParDisplay/Jumps (-0.5, 4.38) text=\"0\"", Shows(drawn)[1]);
	}

	[Fact]
	public void FreeingTheDamselClearsTheLevelWithParBonusGradeAndHighScoreSavedAndTreasuresAdded()
	{
		string data = Harness.NewDataFolder();
		string output = Harness.Play(data, Level1, "wait 3", "touch Player(Clone) Pickup", "touch Player(Clone) Damsel(Clone)", "show", "wait 4", "show",
			"click Retry", "wait 1");
		NoExceptions(output);
		string[] shows = Shows(output);
		Assert.Contains("sound Audio/Treasure/Collected01 on Treasure(Clone)/Pickup", shows[0]);
		Assert.Contains("sound Audio/Damsel/Free0", shows[0]);
		Assert.Contains("Score_500(Clone)", shows[0]);
		Assert.Contains("Score_1000(Clone)", shows[0]);
		string shown = shows[1];
		foreach (string line in new[] { "Score (0, 1) text=\"1950\"", "HighScore (0, 0.5) text=\"1950\"",
			"Special/OneJumpSpecial (-2, 1) sprite=? anim=beatThePar", "New high score (2, 1) sprite=? anim=newHighScoreGlimmer",
			"Grade/Star1 (-1, 2) sprite=gradeStar", "Grade/Star2 (0, 2) sprite=gradeStar", "Grade/Star3 (1, 2)\n" })
			Assert.Contains("SuccessScreen/Dialog/" + line, shown);
		Assert.Contains("JumpsDisplay/Jumps (-0.5, -3) text=\"0\"", shown);
		Assert.Contains("TreasureCounter/Count (5.26, 3.5) text=\"1\"", shown);
		string prefs = Harness.PrefsFile(data);
		Assert.Contains("s\tliteFloor1\t!!.4!!", prefs); // level 1: cleared, par met, 2 stars; high score 1900 (kept in hundreds)
		Assert.Contains("i\ttreasures\t1\n", prefs);

		// In-process, as the fade time is the scene's: with none, the new high score still shows.
		var host = new Host(TextWriter.Null, Harness.NewDataFolder(), null);
		host.StartAtLevel("liteFloor1:1");
		host.Execute("wait 3");
		host.Execute("touch Player(Clone) Damsel(Clone)");
		((SuccessScreen)Object.FindObjectOfType(typeof(SuccessScreen)))._fadeTimeSeconds = 0f;
		host.Execute("wait 4");
		Assert.Equal("1300", Host.Find("SuccessScreen/Dialog/HighScore").GetComponent<TextMesh>().text);
		Engine.LoadScene(Host.FirstScene);
	}

	[Fact]
	public void ACrushedDamselFailsRetryReloadsAndSkipCosts50TreasuresOrRefuses()
	{
		string failed = Harness.NewDataFolder();
		string output = Harness.Play(failed, Level1, "wait 3", "touch Player(Clone) Pickup", "touch Block(Clone) Damsel(Clone)", "wait 4", "show",
			"click Skip", "show", "click Retry", "wait 1", "show");
		NoExceptions(output);
		Assert.Contains("i\ttreasures\t1\n", Harness.PrefsFile(failed)); // the failure screen adds the treasure and saves it
		string[] shows = Shows(output);
		Assert.Contains("Damsel(Clone) (4.5, -3.5) sprite=? anim=crushed", shows[0]);
		Assert.Contains("FailureScreen/Dialog/Caption", shows[0]);
		Assert.Contains("FailureScreen/Dialog/Skip/PriceTag/Price (0, -0.8) text=\"50\"", shows[0]);
		Assert.DoesNotContain("BuyTreasures", shows[0]);
		Assert.Contains("FailureScreen/Dialog/BuyTreasures", shows[1]);
		Assert.DoesNotContain("FailureScreen", shows[2]);
		Assert.Contains("Damsel(Clone) (4.5, -3.5) sprite=? anim=idle", shows[2]);

		string data = SavedPrefs("i\ttreasures\t60");
		string skipped = Harness.Play(data, Level1, "wait 3", "touch Block(Clone) Damsel(Clone)", "wait 4", "click Skip", "wait 2", "export");
		NoExceptions(skipped);
		string played = skipped.Substring(skipped.IndexOf("scene game"));
		Assert.DoesNotContain("scene menu", played);
		Assert.Contains("ATTRIBUTE_SPRITE_NAME='STACHE'", played); // the next level (2) is played
		string prefs = Harness.PrefsFile(data);
		Assert.Contains("i\ttreasures\t10\n", prefs);
		Assert.Contains("s\tliteFloor1\t!!\"!", prefs); // level 1 cleared by the skip, no grade
	}

	[Fact]
	public void PauseUnpauseBackKeyRetryAndExitToTheMenu()
	{
		string output = Harness.Play(Harness.NewDataFolder(), Level1, "wait 3", "click PauseButton", "show", "click Unpause", "show",
			"key Escape", "show", "click Retry", "wait 1", "show", "wait 2", "click PauseButton", "click Exit", "wait 1");
		NoExceptions(output);
		string[] shows = Shows(output);
		Assert.Contains("PauseMenu/Unpause", shows[0]);
		Assert.DoesNotContain("PauseButton", shows[0]);
		Assert.DoesNotContain("PauseMenu", shows[1]);
		Assert.Contains("PauseButton (6.7, 4.3)", shows[1]);
		Assert.Contains("PauseMenu/Retry", shows[2]);
		Assert.DoesNotContain("PauseMenu", shows[3]);
		Assert.Contains("GetReady (0, 0)", shows[3]);
		Assert.Contains("\nscene menu\n", output.Substring(output.IndexOf("scene game")));
	}

	[Fact]
	public void ARestartReadsTheLevelSaveBack()
	{
		string data = Harness.NewDataFolder();
		Harness.Play(data, Level0, "wait 1", "click HelpScreen_introduction(Clone)", "wait 3", "touch Player(Clone) Damsel(Clone)", "wait 1");
		string output = Harness.Play(data, "--scene menu", "wait 1", "click LevelCollectionFloor(Clone)", "wait 2", "show",
			"click LevelSelectItem(Clone)", "wait 1", "click HelpScreen_introduction(Clone)", "wait 3", "click PauseButton", "show");
		NoExceptions(output);
		string[] shows = Shows(output);
		// Level 0 cleared with par met and two stars: its item shows them and the next item is open; its high score in the pause menu.
		foreach (string item in new[] { "SpecialCondition (-2.6, 1.9) sprite=specialCondition", "Star1 (-3.3, 1.1) sprite=gradeStar",
			"Star2 (-3, 1.1) sprite=gradeStar", "Star3 (-2.7, 1.1)\n", "LevelSelectItem(Clone)/Active (-1.5, 1.5)" })
			Assert.Contains(item, shows[0]);
		Assert.Contains("PauseMenu/HighScore (0, 1.5) text=\"1300\"", shows[1]);

		// A later level asked for before the earlier ones of its floor: the save writes them all.
		string fresh = Harness.FreshEngine();
		SaveSystem.getHighScore("test.floor", 2);
		SaveSystem.saveToDisk();
		Assert.Contains("s\ttest.floor\t!!!!!!\n", Harness.PrefsFile(fresh));
	}

	[Fact]
	public void EventsPlayTheirClipsAndTheOptionsMuteThem()
	{
		string[] play = { "wait 3", "touch Player(Clone) Pickup", "wait 1.2", "show", "click Damsel(Clone)", "touch Player(Clone) Damsel(Clone)", "wait 1" };
		string output = Harness.Play(SavedPrefs("b\tsoundMuteOption\t1"), Level1, play);
		NoExceptions(output);
		Assert.DoesNotContain("Treasure(Clone) (", Shows(output)[0]); // the collect sound's hook removes it as the 1 s clip ends
		Assert.Contains("sound Audio/getready on GetReady (muted)\n", output);
		Assert.Contains("sound Audio/Music/level1 on Music\n", output);
		Assert.Contains("sound Audio/Player/Jump", output);
		Assert.Contains("on Player(Clone) (muted)\n", output);
		Assert.Contains("on FreeDamsel1 (muted)\n", output);
		Assert.Contains("sound Audio/GUI/transition on TransitionSound (muted)\n", output); // the fade from the menu to the level

		string looping = SavedPrefs("b\tsoundMuteOption\t1");
		File.Copy(Path.Combine(LevelObjectTests.Levels, "bubble.xml"), Path.Combine(looping, "bubble.xml"));
		Assert.Contains("sound Audio/Bubble/HelicopterLoop on Bubble(Clone)/Doctor (muted)\n", Harness.Play(looping, "--scene game", "loadfile bubble.xml", "wait 1"));

		string music = Harness.Play(SavedPrefs("b\tmusicMuteOption\t1"), Level1, play);
		Assert.Contains("sound Audio/getready on GetReady\n", music);
		Assert.Contains("sound Audio/Music/level1 on Music (muted)\n", music);
		Assert.Contains("on FreeDamsel1\n", music);
		Assert.Contains("sound Audio/Ambient/City on AmbientSound (muted)\n", music);
	}

	[Fact]
	public void AHookedPlayCallsBackOnceAsItsSoundEndsOnItsOwnClockAndAnEmptiedCategoryOrUnplayedSharedMusicThrowsNothing()
	{
		Harness.FreshEngine();
		SoundManager.Instance.RegisterSound("test_hook", "one", AudioClip.Blank("one", 1f));
		GameObject go = new GameObject("Sound");
		go.AddComponent<RealTime>();
		PlaysSoundsAdvanced player = go.AddComponent<PlaysSoundsAdvanced>();
		Engine.Step();
		var calls = new System.Collections.Generic.List<string>();
		System.Func<string, System.Action> call = name => () => calls.Add(name);
		var standard = PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD;

		// a callback that chains another hooked play; each fires as its 1 s clip ends
		player.PlayHookedSound(true, standard, () => { calls.Add("first"); player.PlayHookedSound(true, standard, call("chained"), "one", "test_hook", true); }, "one", "test_hook", true);
		Engine.Run(1.1f);
		Assert.Equal(new[] { "first" }, calls);
		Engine.Run(1.1f);
		Assert.Equal(new[] { "first", "chained" }, calls);
		// a new play stopping a hooked one releases it and times its own clip from zero
		player.PlayHookedSound(true, standard, call("stopped"), "one", "test_hook", true);
		Engine.Run(0.6f);
		player.PlayHookedRandomSound(true, standard, call("next"), "test_hook", true);
		Engine.Run(0.6f);
		Assert.Equal(new[] { "first", "chained", "stopped" }, calls);
		Engine.Run(0.5f);
		Assert.Equal("next", calls.Last());
		// a play that starts nothing calls back at once, and only once
		player.PlayHookedSound(true, standard, call("playing"), "one", "test_hook", true);
		player.PlayHookedSound(true, standard, call("nothing"), "one", "test_hook", false);
		Engine.Run(1.5f);
		Assert.Equal(new[] { "next", "playing", "nothing" }, calls.Skip(3));
		// the REAL clock runs while the game is paused; a hook not run through disables waits while its player is off
		Time.timeScale = 0f;
		player.PlayHookedSound(true, PlaysSoundsAdvanced.HookTimeUpdateFunc.REAL, call("real"), "one", "test_hook", true);
		Engine.Run(1.1f);
		Assert.Equal("real", calls.Last());
		Time.timeScale = 1f;
		player.PlayHookedRandomSound(false, standard, call("held"), "test_hook", true);
		player.SetEnabled(false);
		Engine.Run(1.1f);
		Assert.Equal("real", calls.Last());
		player.SetEnabled(true);
		Engine.Run(1.1f);
		Assert.Equal("held", calls.Last());

		SoundManager.Instance.RegisterSound("test_cleared", "one", AudioClip.Blank("one", 1f));
		SoundManager.Instance.ClearCategory("test_cleared", false);
		Assert.Null(SoundManager.Instance.GetRandomFromCategory("test_cleared"));
		PlaysSoundsAdvanced music = new GameObject("Music").AddComponent<PlaysSoundsAdvanced>();
		music._soundType = PlaysSounds.SoundType.MUSIC;
		music._shared = true;
		music.SetEnabled(false);
	}

	[Fact]
	public void TheParBonusGrowsWithEachJumpUnderParAndNoneOverIt()
	{
		var bonus = new[] { 2, 1, 0 }.Select(jumps => { LevelUpdater.CalcAndSetScore(1000, jumps, 1); return LevelUpdater.WeightedBonusScore; });
		Assert.Equal(new[] { 0, 200, 300 }, bonus);
		LevelUpdater.CalcAndSetScore(1000, 0, 6);
		Assert.Equal(700, LevelUpdater.WeightedBonusScore); // six under par keeps the top bonus
	}
}
