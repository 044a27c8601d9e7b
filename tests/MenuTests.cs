// The scenes before a level: the intro movies, the title screen, the options, the floors
// menu and the level select, the link buttons and the quit, run through the example as a player does.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Every fact drives the example in a fresh process, except where a comment marks an in-process
/// part, which uses the engine in this process.
/// </summary>
public class MenuTests
{
	/// <summary>A data folder whose prefs file holds these lines (type, key, value), as a former run saved them.</summary>
	static string DataWith(params string[] prefs)
	{
		// Each fact that calls this gets a folder of its own, so saved choices never leak between
		// tests.
		string data = Harness.NewDataFolder();
		// The arguments are joined with no separator, so each must end with its own "\n".
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), string.Join("", prefs));
		return data;
	}

	// Two cleared levels on the lite floor: grade 3 with 2500 points, grade 1 with 1200 points.
	const string LiteSave = "s\tliteFloor1\t%:#-\n";

	[Fact]
	public void TheMoviesPlayThenTheTitleScreenLoadsWithItsMusic()
	{
		// With no --scene the example starts at its first scene. Ten seconds is enough for both
		// movies and the title screen.
		string output = Harness.Play(Harness.NewDataFolder(), "", "wait 10");

		Harness.InOrder(output, "scene intro", "Movie Video/Logo.mp4", "Movie Video/Intro.mp4", "scene titleScreen", "sound Audio/Music/Title");
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ChoosingDrawSavesItAndTheOutroLeadsToTheMenu()
	{
		string data = Harness.NewDataFolder();
		// Starts at the title screen and picks the Draw control. The show comes half a second
		// later, during the outro.
		string output = Harness.Play(data, "--scene titleScreen", "wait 1", "click Draw button", "wait 0.5", "show", "wait 4");

		Harness.InOrder(output, "sound Audio/GUI/Start", "Title figure (", "scene menu");
		// The figure's x is parsed with the invariant culture so a comma-decimal machine reads it
		// the same way. Above 1 means it has moved right.
		Assert.True(float.Parse(Regex.Match(output, @"\nTitle figure \((\S+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 1f, "the outro moves the figure right");
		Assert.DoesNotContain("SelectTiltMenu/Dialog", output);
		// Draw is saved as 0. The options test below shows Tilt saved as 1.
		Assert.Contains("b\tcontrolMethod\t0", Harness.PrefsFile(data));
		Assert.DoesNotContain("Exception", output);

		// In-process, as no scene here fades through a mesh: a screen fade starts from clear white.
		Harness.FreshEngine();
		// A scene with only a real-time clock and a screen fade of 0.3 seconds.
		Engine.RegisterScene("fade", () => { Scenes.Add<RealTime>(Scenes.Obj("RealTime")); Scenes.Add<ScreenFade>(Scenes.Obj("Fade"), f => f._fadeTime = 0.3f); });
		Engine.LoadScene("fade");
		Transition.fadeIn();
		// Checked right after fadeIn, before any frame runs: white with zero alpha.
		Assert.Equal(new Color(1f, 1f, 1f, 0f), GameObject.Find("Fade").renderer.material.color);
		// Runs a second, longer than the 0.3-second fade, so the fade plays out.
		Engine.Run(1f);
	}

	[Fact]
	public void OptionsSaveTheSoundControlAndCalibrationChoices()
	{
		string data = Harness.NewDataFolder();
		// Two runs share this folder, so the second one starts from what the first one saved.
		string output = Harness.Play(data, "--scene menu", "wait 1", "click OptionsButton", "wait 1.5", "show",
			"click SoundButton", "click MusicButton", "click Draw button", "click AutoCalibration", "click Tilt button", "click AutoCalibration", "show",
			"click CreditsButton", "wait 0.5", "show", "click Credits", "wait 1",
			"click Calibrate button", "tilt 0.25 -0.9 0.1", "wait 9", "show", "click BackButton", "wait 0.5", "show");
		// Every show starts its listing with the camera, so shows[k] is the kth show and shows[0]
		// is everything before the first.
		string[] shows = output.Split("Main Camera (");

		// Opened on fresh data: the indicators show the defaults, no cross and auto calibration on.
		Assert.DoesNotContain("sprite=disabledCross", shows[1]);
		Assert.Contains("AutoCalibration/CheckboxOn (1.5, -1) sprite=checkboxOn", shows[1]);
		Assert.DoesNotContain("sprite=checkboxOff", shows[1]);

		Assert.Contains("SoundButton/Disabled (-2.7, 0.8) sprite=disabledCross", shows[2]);
		Assert.Contains("MusicButton/Disabled (-1.2, 0.8) sprite=disabledCross", shows[2]);
		Assert.Contains("AutoCalibration/CheckboxOff (1.5, -1) sprite=checkboxOff", shows[2]);
		Assert.DoesNotContain("sprite=checkboxOn", shows[2]);
		Assert.Contains("Credits/Text", shows[3]);
		Assert.DoesNotContain("Options/Dialog", shows[3]);
		// Nine seconds after the calibration tilt, the calibrate screen has closed and the options
		// dialog is back.
		Assert.Contains("Options/Dialog/Caption", shows[4]);
		Assert.DoesNotContain("CalibrateScreen", shows[4]);
		Assert.DoesNotContain("Options/", shows[5]);
		Assert.Contains("MenuItems/OptionsButton", shows[5]);
		string prefs = Harness.PrefsFile(data);
		// The tilt given at calibration is saved as the three calibrated gravity floats.
		foreach (string saved in new[] { "b\tsoundMuteOption\t1", "b\tmusicMuteOption\t1", "b\tcontrolMethod\t1", "b\tautoCalibration\t0",
			"f\tcalibratedGravityX\t0.25", "f\tcalibratedGravityY\t-0.9", "f\tcalibratedGravityZ\t0.1" })
			Assert.Contains(saved, prefs);
		Assert.DoesNotContain("Exception", output);

		string again = Harness.Play(data, "--scene menu", "wait 1", "click OptionsButton", "wait 1", "show");
		// The saved mutes take effect at start: the menu music and the button sound both play
		// muted.
		Assert.Contains("sound Audio/Music/Menu on MenuMusic (muted)", again);
		Assert.Contains("sound Audio/GUI/Button_Default on GUISound (muted)", again);
		// After the restart the options show the saved state.
		foreach (string shown in new[] { "SoundButton/Disabled (-2.7, 0.8) sprite=disabledCross", "MusicButton/Disabled (-1.2, 0.8) sprite=disabledCross",
			"AutoCalibration/CheckboxOn (1.5, -1)\n", "AutoCalibration/CheckboxOff (1.5, -1) sprite=checkboxOff" })
			Assert.Contains(shown, again);
	}

	[Fact]
	public void TheFloorsShowTheirMedalsAndTotalScoreScrollAndOpen()
	{
		// The floors pref lists floor2 before floor1. LiteSave holds the lite floor's two cleared
		// levels.
		string output = Harness.Play(DataWith("s\tnonStandardCollections\tfloor2|floor1\n", LiteSave), "--scene menu", "wait 1", "show",
			"click UpButton", "wait 1", "show", "key UpArrow", "wait 1", "show", "drag 0 2 0 -2", "wait 2", "show",
			"click DownButton", "wait 1", "click DownButton", "wait 1", "click LevelCollectionFloor(Clone)#2", "wait 2", "show");
		string[] shows = output.Split("Main Camera (");

		// The floors still show in the order Lite, Floor 1, Floor 2.
		Harness.InOrder(shows[1], "FloorCaption (0, 3) text=\"Floor 0\"", "FloorName (0, 2.6) text=\"Lite\"", "Medal counter (0.4, -2.6) text=\"8%\"",
			"text=\"Floor 1\"", "text=\"Tumble Beginnings\"", "text=\"0%\"", "text=\"Floor 2\"", "text=\"Fire in da house\"");
		// The total is the two saved levels' scores: 2500 + 1200 = 3700.
		Assert.Contains("MenuItems/Score/TotalScore (-5, 4.3) text=\"3700\"", shows[1]);
		// No down button while the bottom floor is in view.
		Assert.DoesNotContain("DownButton", shows[1]);
		Assert.Contains("LevelCollectionMenu/Building (0, -8.2)", shows[2]);
		// The pattern also accepts -0, since a zero float can print with its sign.
		Assert.Matches(@"LevelCollectionMenu/Building \(0, -?0\)", shows[3]);
		// -24.6 is three floor heights of 8.2.
		Assert.Contains("LevelCollectionMenu/Building (0, -24.6)", shows[4]);
		// The second floor item opens that floor's level select, with level 1 at (-3, 1.x), and
		// the menu items are gone.
		Assert.Matches(@"LevelSelectMenu/Pages/LevelSelectItem\(Clone\)/Index \(-3, 1\.\d+\) text=""1""", shows[5]);
		Assert.DoesNotContain("MenuItems", shows[5]);
		Assert.DoesNotContain("Exception", output);

		// In-process, as the example's menu sits at 0: placed a unit up, the next floor is a floor's height below that.
		var host = new Host(TextWriter.Null, DataWith("s\tnonStandardCollections\tfloor2|floor1\n"), null);
		host.Start("menu");
		host.Execute("wait 1");
		var menu = (LevelCollectionMenu)Object.FindObjectOfType(typeof(LevelCollectionMenu));
		menu.transform.position = Vector3.up;
		// Awake is called again so the menu lays its floors out from the new position.
		menu.Awake();
		host.Execute("click UpButton");
		host.Execute("wait 1");
		// The expected value is the unit up minus one floor height: 1 - 8.2 = -7.2.
		Assert.Equal(-7.2f, menu._pages.position.y, 2);
		// Leaving for the first scene destroys the menu's objects before the next test uses the
		// engine.
		Engine.LoadScene(Host.FirstScene);
	}

	[Fact]
	public void TheLevelSelectShowsGradesUnlocksInTurnPagesAndGoesBack()
	{
		string output = Harness.Play(DataWith("s\tnonStandardCollections\tfloor1\n", "s\tfloor1\t%:#-\n"), "--scene menu", "wait 1",
			"click UpButton", "wait 1", "click LevelCollectionFloor(Clone)#2", "wait 2", "show",
			"click RightButton", "wait 1", "show", "click LeftButton", "wait 1", "key Escape", "wait 1", "show");
		string[] shows = output.Split("Main Camera (");

		// The saved grades show four stars in all.
		Assert.Equal(4, Regex.Matches(shows[1], @"Grade/Star\d \(\S+, \S+\) sprite=gradeStar").Count);
		// Level 3, the one after the saved levels, is unlocked; level 4 is not.
		Assert.Matches(@"LevelSelectItem\(Clone\)/Index \(0, 1\.\d+\) text=""3""", shows[1]);
		Assert.DoesNotContain("text=\"4\"", shows[1]);
		// The other 27 items on the floor show as locked.
		Assert.Equal(27, Regex.Matches(shows[1], "/Locked ").Count);
		// One page to the right moves the pages 9 units left.
		Assert.Contains("LevelSelectMenu/Pages (-9, 0)", shows[2]);
		// Escape on the level select goes back to the floors.
		Assert.Contains("LevelCollectionMenu/MenuItems/OptionsButton", shows[3]);
		Assert.DoesNotContain("LevelSelectMenu", shows[3]);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ALevelItemPlaysItsLevelThenTheNextOrBackToItsFloorAndTheLastEndsInTheFloorClear()
	{
		string output = Harness.Play(Harness.NewDataFolder(), "--scene menu", "wait 1",
			"click LevelCollectionFloor(Clone)", "wait 2", "click LevelSelectItem(Clone)", "wait 3", "export",
			"touch Player(Clone) Damsel(Clone)", "wait 8", "click Menu", "wait 3", "show",
			"click LevelSelectItem(Clone)#2", "wait 3", "touch Player(Clone) Damsel(Clone)", "wait 8", "click Next", "wait 3", "export");
		string[] shows = output.Split("Main Camera (");

		// The help tag marks the first level, and the STACHE attribute marks the second, reached
		// through Next.
		Harness.InOrder(output, "scene game", "help:introduction;", "scene menu", "scene game", "ATTRIBUTE_SPRITE_NAME='STACHE'");
		// Back in the menu after clearing level 1, item 2 is unlocked, and the cleared level shows
		// two stars.
		Assert.Matches(@"LevelSelectItem\(Clone\)/Index \(-1\.5, 1\.\d+\) text=""2""", shows[1]);
		Assert.Equal(2, Regex.Matches(shows[1], @"Grade/Star\d \(\S+, \S+\) sprite=gradeStar").Count);
		Assert.DoesNotContain("Exception", output);

		// A save of the same two-character group repeated 14 times, after which item #15 is
		// played.
		string last = Harness.Play(DataWith("s\tliteFloor1\t" + string.Concat(Enumerable.Repeat("%+", 14)) + "\n"), "--scene menu", "wait 1",
			"click LevelCollectionFloor(Clone)", "wait 2", "click LevelSelectItem(Clone)#15", "wait 3",
			"touch Player(Clone) Damsel(Clone)", "wait 8", "click Next", "wait 3", "show", "wait 15", "show");
		shows = last.Split("Main Camera (");
		// Next after that level shows the floor clear instead of another level.
		Assert.Contains("FloorClear(Clone)", shows[1]);
		// Back in the menu, the floor's medal counter starts with 9.
		Harness.InOrder(last, "scene game", "scene menu", "Medal counter (0.4, -2.6) text=\"9");
		Assert.DoesNotContain("LevelSelectMenu", shows[2]);
		Assert.DoesNotContain("Exception", last);
	}

	[Fact]
	public void TheLinkButtonsOpenTheirAddresses()
	{
		string output = Harness.Play(Harness.NewDataFolder(), "--scene menu", "wait 1", "click BrowserButton", "click TwitterButton", "click Tweet(Clone)");

		Harness.InOrder(output, "OpenURL http://fanpage.example/game", "OpenURL http://mobile.twitter.com/home?status=Dear+%40",
			"OpenURL http://mobile.twitter.com/home?status=Did+you+know");
		// Carriage returns are removed so the newline after the encoded address matches on any
		// line ending.
		Assert.Contains("+http%3A%2F%2Ffanpage.example%2Fgame\n", output.Replace("\r", ""));
	}

	[Fact]
	public void HoldingBackForTwoSecondsQuits()
	{
		// Back is held for 1.5 seconds, then for 2.1 seconds, with a show after each.
		string output = Harness.Play(Harness.NewDataFolder(), "--scene titleScreen", "key Escape 1.5", "show", "key Escape 2.1", "show");

		// Only the 2.1-second hold quits, so "Quit" prints once.
		Assert.Single(Regex.Matches(output, "Quit"));
		// The process ends at the quit, so only the first show prints a camera line.
		Assert.Single(Regex.Matches(output, "Main Camera"));
	}
}
