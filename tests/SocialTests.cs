// Achievements and leaderboards and the other-titles menu, run through the example as a player
// does, and the achievement rules they rest on.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PiecesAchivements;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// Passing this folder with --web serves it to the game as its network; runs without it get a
	/// "no network" error.
	/// </summary>
	static readonly string Web = Path.Combine(System.AppContext.BaseDirectory, "data", "web");

	// From the title screen to the first lite level: a treasure, the damsel, then back to the menu.
	static readonly string[] PlayFirstLevel = { "wait 1", "click Draw button", "wait 5", "click LevelCollectionFloor(Clone)", "wait 2",
		"click LevelSelectItem(Clone)", "wait 3", "touch Player(Clone) Treasure(Clone)/Pickup", "wait 1", "touch Player(Clone) Damsel(Clone)",
		"wait 8", "click Menu", "wait 3" };

	[Fact]
	public void PlayingReportsTheScoreAndAchievementsAndTheCountedOnesSurviveARestart()
	{
		string data = Harness.NewDataFolder();
		string output = Harness.Play(data, "--scene titleScreen", PlayFirstLevel);

		// The points100k progress of 1.95% equals the reported total score of 1950 out of 100,000,
		// and it is reported after earn50stars, after which the run goes back to the menu scene.
		Harness.InOrder(output, "scene titleScreen", "Social.ReportProgress: grp.points100k kept at 0%.", "scene game",
			"Social.ReportProgress: grp.earn50stars kept at 4%.", "Social.ReportProgress: grp.points100k kept at 1.95%.",
			"Social.ReportScore: grp.totalscore_g kept at 1950.", "scene menu");
		Assert.DoesNotContain("collect1ktreasures kept", output);
		// collect1ktreasures is never sent to Social; it is kept only in prefs, as
		// id#current#target# with four decimals, here 1 of 1000.
		Assert.Contains("achivement_grp.collect1ktreasures#1.0000#1000.0000#", Harness.PrefsFile(data));
		Assert.DoesNotContain("Exception", output);

		// The second play on the same folder reports a total score of 1950 again, while the
		// treasure count loaded from prefs rises to 2.
		output = Harness.Play(data, "--scene titleScreen", PlayFirstLevel);
		Assert.Contains("Social.ReportScore: grp.totalscore_g kept at 1950.", output);
		Assert.Contains("achivement_grp.collect1ktreasures#2.0000#1000.0000#", Harness.PrefsFile(data));
	}

	/// <summary>
	/// The supported list is set before one Engine.Step, so the new component starts with that list
	/// already in place.
	/// </summary>
	static PiecesSocialHookup StartHookup(params PiecesAchivement[] achievements)
	{
		PiecesSocialHookup hookup = new GameObject("Hookup").AddComponent<PiecesSocialHookup>();
		hookup.SupportedAchivements = achievements.ToList();
		Engine.Step();
		return hookup;
	}

	/// <summary>
	/// The callback must run before LoadAchievements returns, because kept is read on the next
	/// line; an id that Social does not hold gives -1.
	/// </summary>
	static double Kept(string id)
	{
		IAchievement[] kept = null;
		Social.LoadAchievements(a => kept = a);
		IAchievement found = kept.FirstOrDefault(a => a.id == id);
		return found == null ? -1 : found.percentCompleted;
	}

	[Fact]
	public void SignInTakesThePlatformsProgressAndLeavesOutWhatItHasCompleted()
	{
		Harness.FreshEngine();
		Social.Reset();
		Social.localUser.Authenticate(ok => { });
		Social.ReportProgress("test.merged", 40, ok => { });
		Social.ReportProgress("test.done", 100, ok => { });
		// Social holds 40% for test.merged with a target of 10, so the local current becomes 4.
		// test.done is already at 100% and is left out, and the null first slot must be skipped
		// without failing.
		StartHookup(null, new PiecesAchivement("test.merged") { Target = 10 }, new PiecesAchivement("test.done") { Target = 1 }); // an unset slot first

		Assert.Equal(4, PiecesSocial.Instance.FindAchivement("test.merged").Current);
		Assert.Null(PiecesSocial.Instance.FindAchivement("test.done"));
	}

	[Fact]
	public void ACountedAchievementIsKeptLocallyUntilCompleteThenReportedOnceAndDropped()
	{
		string data = Harness.FreshEngine();
		Social.Reset();
		var counted = new PiecesAchivement("test.counted") { Target = 2, UsesBufferedReport = true, OnlyReportWhenCompleted = true };
		StartHookup(counted);

		PiecesSocial.Instance.UpdateAndReport("test.counted", 1);
		// UpdateAndReport only counts up. ReportBufferedAchivements then saves 1 of 2 to prefs but
		// sends nothing to Social, because the achievement is not complete yet.
		Assert.DoesNotContain("test.counted#1.0000", Harness.PrefsFile(data));
		PiecesSocial.Instance.ReportBufferedAchivements();
		Assert.Contains("test.counted#1.0000#2.0000#", Harness.PrefsFile(data));
		Assert.Equal(-1, Kept("test.counted"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Saving and loading under a culture that uses a decimal comma must still give back a
		// current of 1.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device that writes a decimal comma
		try
		{
			counted.SaveToPlayerPrefs();
			Assert.Equal(1, PiecesAchivement.LoadFromPlayerPrefs(counted).Current);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}

		PiecesSocial.Instance.UpdateAndReport("test.counted", 1);
		PiecesSocial.Instance.ReportBufferedAchivements();
		// The second count reaches 2 of 2, so the buffered report now sends 100% to Social.
		Assert.Equal(100, Kept("test.counted"));
		int answers = 0;
		// Reporting again by hand must answer its callback exactly once.
		counted.ReportProgress(ok => answers++);
		Assert.Equal(1, answers);
		PiecesSocial.Instance.UpdateAndReport("test.counted", 1);
		// Once it is complete and reported, the achievement is dropped, so a later update finds
		// nothing under its id.
		Assert.Null(PiecesSocial.Instance.FindAchivement("test.counted"));
	}

	[Fact]
	public void TheTitlesComeFromTheServerIntoTheCacheAndTheCacheServesWhenTheNetworkFails()
	{
		string data = Harness.NewDataFolder();
		// With no --web, the background loader gets an error, and the titles button stays at (9.5,
		// -2.3) rather than (6.5, -2.3), where it sits after the titles are loaded.
		string output = Harness.Play(data, "--scene menu", "wait 32", "show");
		Assert.Contains("OtherTitlesManagedLoader received WhenDone-delegate with an error", output);
		Assert.Contains("OtherTitlesButton (9.5, -2.3)", output);

		// The #2 suffix clicks the second item, stacker, which opens its store link.
		output = Harness.Play(data, "--scene menu --web \"" + Web + "\"", "wait 2", "click OtherTitlesButton", "wait 1", "show",
			"click OtherTitlesItem(Clone)#2", "click OtherTitlesMenu/BackButton", "wait 1", "show");
		string[] shows = output.Split("Main Camera (");
		// racer and stacker appear left to right; thisgame is not listed, although its icon is
		// still cached below.
		Harness.InOrder(shows[1], "ContentAnchor/OtherTitlesItem(Clone) (-4.6, 1.5)", "text=\"racer\"", "OtherTitlesItem(Clone) (-2.3, 1.5)", "text=\"stacker\"");
		Assert.DoesNotContain("text=\"thisgame\"", shows[1]);
		Assert.Contains("OpenURL http://store.example/android/stacker", output); // its link in the titles list holds an ampersand
		Assert.Contains("OtherTitlesButton (6.5, -2.3)", shows[2]);
		Assert.DoesNotContain("OtherTitlesMenu", shows[2]);
		foreach (string icon in new[] { "racer", "stacker", "thisgame" })
			Assert.Equal(File.ReadAllBytes(Path.Combine(Web, "appdata.example", "icons", icon + ".png")), File.ReadAllBytes(Path.Combine(data, "TitleIcons", icon + ".png")));
		Assert.DoesNotContain("Exception", output);

		string cache = Path.Combine(data, "TitleIcons", "titles.xml");
		// With lastUpdate moved back to 2000 and no --web, the status text shows the server error
		// while racer and stacker still come from the cache, in order.
		File.WriteAllText(cache, Regex.Replace(File.ReadAllText(cache), "lastUpdate=\"[^\"]*\"", "lastUpdate=\"01/01/2000 00:00:00\""));
		output = Harness.Play(data, "--scene menu", "wait 32", "click OtherTitlesButton", "wait 1", "show");
		Assert.Contains("StatusText (0, -3.5) text=\"OtherTitlesMenu => There was an error communicating with the server, will try to use local data instead.\\nMessage: Could not resolve host: no network\"", output);
		Harness.InOrder(output, "text=\"racer\"", "text=\"stacker\"");
	}

	[Fact]
	public void TheTitlesMenuShownWithoutTheBackgroundLoadFillsOnceTheTitlesAreIn()
	{
		var host = new Host(new StringWriter(), Harness.NewDataFolder(), Web);
		OtherTitlesMenu menu = null;
		// The callback takes the menu from the loader and destroys the loader at once, so the menu
		// must load the titles itself once it is shown, which should give two items.
		Harness.StartWith(host, "menu", () =>
		{
			var loader = (OtherTitlesManagedLoader)Object.FindObjectOfType(typeof(OtherTitlesManagedLoader));
			menu = loader._otherTitlesMenu;
			Object.DestroyImmediate(loader.gameObject);
		});
		menu.Show();
		host.Execute("wait 1");
		Assert.Equal(2, Engine.LiveObjects.Count(g => g.name == "OtherTitlesItem(Clone)"));
	}
}
