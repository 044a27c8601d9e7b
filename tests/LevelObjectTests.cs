// Tests of the level objects and the level editor's load and export: small level files from
// tests/data/levels loaded with the example's `loadfile` into the game scene and played with its commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact runs the example in a fresh process through Harness.Play. The two that use InProcess
/// drive a host in this process and change the shared engine, the current folder and the culture.
/// They depend on the assembly-wide switch in Harness that turns off parallel test runs.
/// </summary>
public class LevelObjectTests
{
	/// <summary>
	/// Resolved from the test binaries' folder rather than the current folder, because InProcess
	/// changes the current folder while it runs.
	/// </summary>
	internal static readonly string Levels = Path.Combine(AppContext.BaseDirectory, "data", "levels");

	/// <summary>Plays the game scene with the test levels in the working folder; returns each `show` (it ends
	/// with its gravity line) with the log lines printed before it.</summary>
	static string[] Play(out string output, params string[] commands)
	{
		// A new folder for every run, so no prefs or levels carry over from another test.
		string data = Harness.NewDataFolder();
		// Harness.Play starts the example with this folder as both its --data folder and its
		// working folder, so bare names such as `loadfile damsels.xml` find these copies.
		foreach (string file in Directory.GetFiles(Levels))
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		output = Harness.Play(data, "--scene game", commands);
		// Harness.Play appends stderr to stdout, so an exception written to either one fails the
		// test.
		Assert.DoesNotContain("Exception", output);
		// Every `show` ends with its gravity line, so element k holds the output up to the kth
		// show: the log lines since the previous one and the listing itself. With three shows
		// there are four elements, and the last holds only the tail of the final gravity line and
		// the quit.
		return output.Split(new[] { "\ngravity (" }, StringSplitOptions.None);
	}

	/// <summary>
	/// For tests that check only the shows and not the whole output.
	/// </summary>
	static string[] Play(params string[] commands)
	{
		string output;
		return Play(out output, commands);
	}

	/// <summary>The levels that `export` printed, in order.</summary>
	static string[] Exports(string output)
	{
		// Collects each block of lines from a line starting with `<Level` through a line that is
		// exactly `</Level>`.
		var exports = new List<string>();
		// Null while outside a block, so lines between exports are skipped.
		string current = null;
		foreach (string line in output.Split('\n'))
		{
			// A new opening line restarts the block and drops any earlier one that never closed.
			if (line.StartsWith("<Level"))
				current = "";
			// This check comes after the opening test, so the `<Level` line itself is kept. Every
			// kept line gets its own "\n".
			if (current != null)
				current += line + "\n";
			// The closing line must match exactly. A block that never closes is not returned.
			if (line == "</Level>")
			{
				exports.Add(current);
				current = null;
			}
		}
		return exports.ToArray();
	}

	[Fact]
	public void DamselsAndTreasures_AStuckTreasureGoesWithItsDamselThreeHardHitsBreakOneAndAKeyCrushes()
	{
		// Each hit is a touch from the player, and each is preceded by a click on the same
		// treasure. shows[0] follows two hits and shows[1] follows the third.
		string hit = "touch Treasure(Clone)#2 Player(Clone)";
		string[] shows = Play("loadfile damsels.xml", "wait 3", "touch Damsel(Clone)#1 Pickup#1",
			"click Treasure(Clone)#2", hit, "wait 0.2", "click Treasure(Clone)#2", hit, "wait 0.2", "show",
			"click Treasure(Clone)#2", hit, "wait 2.5", "show",
			"touch Player(Clone) Damsel(Clone)#1", "show", "touch Key(Clone) Damsel(Clone)#2", "wait 3", "show");
		// After two hits the treasure is still at its start and has made no treasure sound.
		Assert.Contains("Treasure(Clone)/Pickup (-2, -3.5) sprite=treasure", shows[0]);
		Assert.DoesNotContain("Audio/Treasure", shows[0]);
		// The third hit breaks it. By then the treasure stuck to the first damsel has moved with
		// her to (4.5, -2.5) and is no longer at its start.
		Assert.Contains("sound Audio/Treasure/Breaks01 on Treasure(Clone)/Pickup", shows[1]);
		Assert.DoesNotContain("Treasure(Clone) (-2, -3.5)", shows[1]);
		Assert.Contains("Treasure(Clone)/Pickup (4.5, -2.5) sprite=treasure", shows[1]);
		// The player freeing that damsel collects the stuck treasure too, so both a 500 and a 1000
		// score appear in the same show.
		Assert.Contains("sound Audio/Treasure/Collected01 on Treasure(Clone)/Pickup", shows[2]);
		Assert.Contains("sound Audio/Damsel/Free0", shows[2]);
		Assert.Contains("Score_500(Clone) (4.5, -2.49)", shows[2]);
		Assert.Contains("Score_1000(Clone)", shows[2]);
		// The key landing on the second damsel crushes her, and the level fails.
		Assert.Contains("sound Audio/Damsel/Crushed01 on Damsel(Clone)", shows[3]);
		Assert.Contains("Damsel(Clone) (2, -3.5) sprite=? anim=crushed", shows[3]);
		Assert.Contains("FailureScreen/Dialog/Caption (-0.01, 1.54) text=\"FAILURE\"", shows[3]);
	}

	[Fact]
	public void BlockFaces_EachSkinWearsItsFaceAndOutlineAndScreamsWhenPushedToFall()
	{
		string[] shows = Play("loadfile bubble.xml", "wait 3", "show", "wait 2", "show");
		// The sprites each block prints after its body, in order: two horizontal and two vertical
		// outlines, then the face's animated sprite, whose state and frame follow "anim=".
		string outline = " sprite=outlineHorizontal sprite=outlineHorizontal sprite=outlineVertical sprite=outlineVertical sprite=? anim=";
		// Before any push every face is idle on frame 0, and each block wears its own hair sprite.
		Assert.Contains("Block(Clone) (-4, 2) sprite=squareBlock" + outline + "idle:0 sprite=stacheHair\n", shows[0]);
		Assert.Contains("Block(Clone) (4, 2) sprite=squareBlock" + outline + "idle:0 sprite=mrPatchHair\n", shows[0]);
		Assert.Contains("Block(Clone) (4, -2) sprite=longBlock" + outline + "idle:0 sprite=drTwitchHair\n", shows[0]);
		Assert.DoesNotContain("Scream", shows[0]);
		// After the bubble pushes, every face turns to scared frame 1 and keeps its hair.
		Assert.Contains("sound Audio/Bubble/Push on Bubble(Clone)/PushSounds", shows[1]);
		foreach (string hair in new[] { "stacheHair", "mrPatchHair", "drTwitchHair" })
			Assert.Contains(outline + "scared:1 sprite=" + hair + "\n", shows[1]);
		// One scream per block, three in all. The test counts lines by prefix and suffix, so
		// whichever scream variant plays still counts.
		Assert.Equal(3, shows[1].Split('\n').Count(l => l.StartsWith("sound Audio/Block/Scream0") && l.EndsWith(" on Block(Clone)")));
	}

	[Fact]
	public void Bubble_PushesSpawnsMinesAndProjectilesThatBurstAndBurnAndThreeLaserBeamsKillItAndClearTheLevel()
	{
		// shows[2] follows the first beam hit. shows[3] follows the other two hits and a second's
		// wait.
		string[] shows = Play("loadfile bubble.xml", "wait 3", "show", "wait 2", "show", "touch Bubble(Clone) Beam", "show",
			"touch Bubble(Clone) Beam", "touch Bubble(Clone) Beam", "wait 1", "show");
		Assert.Contains("sound Audio/Bubble/HelicopterLoop on Bubble(Clone)/Doctor", shows[0]);
		Assert.Contains("Bubble(Clone)/Doctor (0, -0.08) sprite=? anim=idle:0 sprite=? anim=idle", shows[0]);
		// No mine exists before the bubble has pushed.
		Assert.DoesNotContain("BubbleMine", shows[0]);
		Assert.Contains("sound Audio/Bubble/PushRumbleLoop on Bubble(Clone)/PushSounds", shows[1]);
		Assert.Contains("Bubble(Clone)/BurstBubble (-0.07, 0.03) sprite=? anim=burst", shows[1]);
		Assert.Contains("BubbleMine(Clone)/MineBubbleSprite (-1.15, -0.93) sprite=mineBubble", shows[1]);
		Assert.Contains("BubbleProjectile(Clone)/GumSprite (3.04, -3.05) sprite=gum", shows[1]);
		Assert.Contains("sound Audio/Bubble/DoctorHurt01 on Bubble(Clone)/Doctor", shows[2]);
		Assert.Contains("anim=hurt:0", shows[2]);
		Assert.Contains("Score_2000(Clone)", shows[2]);
		// After the first hit the laser at (-3, -3.5) is gone and the one at (3, -3.5) remains.
		Assert.DoesNotContain("Laser(Clone) (-3, -3.5)", shows[2]);
		Assert.Contains("Laser(Clone) (3, -3.5)", shows[2]);
		Assert.Contains("sound Audio/Bubble/DoctorDeath01 on Bubble(Clone)/Doctor", shows[3]);
		Assert.Contains("Bubble(Clone)/Doctor (-0.07, -0.03) sprite=? anim=idle:0 sprite=? anim=outro", shows[3]);
		Assert.DoesNotContain("Laser(Clone)", shows[3]);
		// After the third hit no laser is left, the doctor plays its outro and the level is
		// cleared.
		Assert.Contains("SuccessScreen (0, 0)", shows[3]);

		// A second run, five seconds in: a mine meets a block, a projectile meets the player and
		// the bubble meets a pickup. Only the first show is kept.
		string hit = Play("loadfile bubble.xml", "wait 5", "touch BubbleMine(Clone) Block(Clone)", "touch BubbleProjectile(Clone) Player(Clone)",
			"touch Bubble(Clone) Pickup", "wait 0.1", "show")[0];
		Assert.Contains("sound Audio/Treasure/Breaks01 on Treasure(Clone)/Pickup", hit); // the bubble breaks a treasure it meets
		Assert.Contains("sound Audio/BubbleMine/BubbleMineDeath on BubbleMine(Clone)", hit);
		Assert.Contains("BubbleMine(Clone)/BurstSprite (-1.15, -0.93) sprite=? anim=burst", hit);
		Assert.Contains("sound Audio/BubbleProjectile/BubbleProjectileDeath", hit);
		// The fire emitter left where the projectile burst is what kills the player here.
		Assert.Contains("BubbleProjectile(Clone)/HitFireEmitter (3.08, -3.09)", hit);
		Assert.Contains("sound Audio/PlayerDiesByFire on LevelUpdater", hit);
		Assert.Contains("FailureScreen (0, 0)", hit);

		// The bubble bounces off the ledge under it once a second, and not while the game is paused.
		string[] paused = Play("loadfile bubbleledge.xml", "wait 3", "click PauseButton", "show", "wait 3", "show");
		// The bounce sounds in the three seconds before the pause; the pause holds for the next
		// three with none.
		Assert.Contains("sound Audio/Bubble/Bounce01 on Bubble(Clone)", paused[0]);
		Assert.DoesNotContain("Bounce01", paused[1]);
	}

	[Fact]
	public void LasersSwitchesMotorsBreakablesAndHinges_TheChainFromPushedSwitchesToABurntPlayer()
	{
		// shows[0] follows a treasure on switch 1, shows[1] a block on it, and shows[2] the
		// breakable on switch 2. shows[3] follows the breakable clicked and flown into the player,
		// and shows[4] three seconds later.
		string[] shows = Play("loadfile lasers.xml", "wait 3", "touch Pickup PanelSwitch(Clone)#1", "show", "touch Block(Clone) PanelSwitch(Clone)#1", "show",
			"touch Breakable(Clone) PanelSwitch(Clone)#2", "show", "click Breakable(Clone)", "touch Breakable(Clone) Player(Clone)", "show",
			"wait 3", "show");
		// The beam stops at the breakable above it; the hinge on the breakable stays, the one on nothing goes.
		Assert.Contains("Laser(Clone)/Beam (0, -0.95) sprite=? anim=beam", shows[0]);
		Assert.Contains("Laser(Clone)/BurnEffect (0, 0.5) sprite=fireParticle", shows[0]);
		Assert.Contains("Hinge(Clone) (0, 1) sprite=hinge", shows[0]);
		// (5, 2) is where the hinge on nothing was placed; it must not be printed at all.
		Assert.DoesNotContain("(5, 2)", shows[0]);
		Assert.Contains("Motor(Clone)/motorSprite (-2, -3) sprite=? anim=on", shows[0]);
		Assert.Contains("Motor(Clone)/motorIndicatorSprite (-2, -3) sprite=? anim=ccw", shows[0]);
		Assert.DoesNotContain("(5, 3)", shows[0]); // the motor on no block goes (and the level still starts)
		Assert.Contains("PanelSwitch(Clone) (-2, -3.75) sprite=panelSwitch\n", shows[0]); // a treasure presses no switch
		// One switch of two pushed: the laser stays on.
		Assert.Contains("sound Audio/PanelSwitchToggle on PanelSwitch(Clone)", shows[1]);
		Assert.Contains("PanelSwitch(Clone) (-2, -3.75) sprite=? anim=down", shows[1]);
		Assert.Contains("Laser(Clone)/Beam", shows[1]);
		// Both pushed: the laser is off and the motor turns the other way.
		Assert.Contains("Laser(Clone) (0, -3.5) sprite=? anim=off", shows[2]);
		Assert.DoesNotContain("Laser(Clone)/Beam", shows[2]);
		Assert.Contains("Motor(Clone)/motorIndicatorSprite (-2, -3) sprite=? anim=cw", shows[2]);
		// The flying player breaks the breakable and its hinge.
		Assert.Contains("sound Audio/Breakable_Break_01 on Breakable(Clone)", shows[3]);
		// The breakable still stands at (0, 1) but prints no sprite after its position.
		Assert.Contains("Breakable(Clone) (0, 1)\n", shows[3]);
		Assert.DoesNotContain("Hinge(Clone)", shows[3]);
		// Once it is gone its switch is released: the laser is on again and its beam burns the player.
		Assert.DoesNotContain("Breakable(Clone)", shows[4]);
		Assert.Contains("PanelSwitch(Clone) (0, 0.35) sprite=? anim=up", shows[4]);
		Assert.Contains("Motor(Clone)/motorIndicatorSprite (-2, -3) sprite=? anim=ccw", shows[4]);
		Assert.Contains("sound Audio/PlayerDiesByFire on LevelUpdater", shows[4]);
		// No player line at all: the beam's burn removed the player.
		Assert.DoesNotContain("Player(Clone)", shows[4]);
		Assert.Contains("FailureScreen (0, 0)", shows[4]);
	}

	[Fact]
	public void Fire_ABlockExtinguishesItFor200()
	{
		// shows[1] follows a block landing on the fire, and shows[2] follows 2.5 more seconds.
		string[] shows = Play("loadfile fire.xml", "wait 3", "show", "touch Block(Clone) Fire(Clone)", "show", "wait 2.5", "show");
		Assert.Contains("Fire(Clone) (2, -3.5) sprite=? anim=burn", shows[0]);
		Assert.Contains("Fire(Clone)/Hurt collider (2, -3.25)", shows[0]);
		Assert.Contains("FireEmitterParticle(Clone)", shows[0]);
		Assert.Contains("sound Audio/Fire/Extinguished01 on Fire(Clone)", shows[1]);
		// The 200 score appears near the fire's position, at (1.99, -3.5) rather than (2, -3.5).
		Assert.Contains("Score_200(Clone) (1.99, -3.5) sprite=score200", shows[1]);
		// Once put out, the fire loses its hurt collider and its particles straight away, before
		// the fire object itself goes.
		Assert.DoesNotContain("Hurt collider", shows[1]);
		Assert.DoesNotContain("FireEmitterParticle(Clone)", shows[1]);
		// By shows[2] the fire is gone and the level has not failed.
		Assert.DoesNotContain("Fire(Clone)", shows[2]);
		Assert.DoesNotContain("FailureScreen", shows[2]);
	}

	[Fact]
	public void KeyAndCage_TheKeyOpensTheCageAndItsDamselIsFreed()
	{
		string[] shows = Play("loadfile cage.xml", "wait 3", "show", "touch Key(Clone) Cage(Clone)", "show");
		Assert.Contains("Cage(Clone) (3, -3.5) sprite=cage", shows[0]);
		Assert.Contains("Cage(Clone)/SpeechBubble (3, -3.5)", shows[0]);
		Assert.Contains("sound Audio/Damsel/Free0", shows[1]);
		Assert.Contains("FreeDamsel1 (3, -3.42) sprite=? anim=jumpUp", shows[1]);
		Assert.Contains("Score_1000(Clone) (3, -3.49)", shows[1]);
		Assert.DoesNotContain("Cage(Clone)", shows[1]);
		Assert.DoesNotContain("Key(Clone)", shows[1]);
		Assert.Contains("SuccessScreen (0, 0)", shows[1]);
	}

	[Fact]
	public void Scenery_HelpScreensInTurnThenGetReadyWithBackgroundObjectsNamedForTheirSprites()
	{
		// The level lists two help topics. Clicking the first shows the second, and clicking that
		// one leads on to the get-ready step.
		string[] shows = Play("loadfile scenery.xml", "wait 1", "show", "click HelpScreen_firstLasers(Clone)", "wait 0.5", "show",
			"click HelpScreen_firstSwitch(Clone)", "wait 1", "show");
		Assert.Contains("LevelGraphics(Clone) (0, 0) sprite=solidSewer", shows[0]);
		Assert.Contains("Wallpaper(Clone) (0, 0) sprite=wallpaperBack sprite=wallpaperSewer", shows[0]);
		// A background object's name is "BG " plus its sprite name. The newline shows that it
		// prints no other sprite.
		Assert.Contains("BG bird (-3, 2) sprite=bird\n", shows[0]);
		Assert.Contains("BG key (3, 1) sprite=key\n", shows[0]);
		Assert.Contains("HelpScreen_firstLasers(Clone)/Topic (0, 0) text=\"firstLasers\"", shows[0]);
		Assert.DoesNotContain("HelpScreen_firstLasers", shows[1]);
		Assert.Contains("HelpScreen_firstSwitch(Clone)/Topic (0, 0) text=\"firstSwitch\"", shows[1]);
		Assert.DoesNotContain("GetReady", shows[1]);
		Assert.DoesNotContain("HelpScreen", shows[2]);
		Assert.Contains("sound Audio/getready on GetReady", shows[2]);

		// In-process, as the levels' wallpapers are not whole tiles: one two tiles wide shows two whole tiles.
		Harness.FreshEngine();
		// A scene registered only in this process: the common objects, plus one wall that tiles
		// the sewer wallpaper in the background layer.
		Engine.RegisterScene("tiles", () =>
		{
			Scenes.Common(false);
			GameObject wall = Scenes.Obj("Wall");
			// Scaled two units wide along x only.
			wall.transform.localScale = new Vector3(2f, 1f, 1f);
			Scenes.Add<TiledSprite>(wall, t => { t._spriteName = "wallpaperSewer"; t._spriteLayer = SpriteLayer.BACKGROUND; });
		});
		Engine.LoadScene("tiles");
		Engine.Run(1f);
		// Gathers every sprite from every SpriteManager whose client is the wall.
		var tiles = UnityEngine.Object.FindObjectsOfType(typeof(SpriteManager)).Cast<SpriteManager>().SelectMany(m => m.sprites).Where(s => s.client.name == "Wall");
		// Exactly two tiles, each 0.5 wide.
		Assert.Equal(new[] { 0.5f, 0.5f }, tiles.Select(s => s.width));
	}

	[Fact]
	public void Editor_ALoadedLevelExportsToXmlThatLoadsBackIntoTheSameObjects()
	{
		string output;
		// Three loads and exports in one run. Exports returns them in the order they printed.
		Play(out output, "loadfile scenery.xml", "export", "loadfile lasers.xml", "export", "loadfile bubble.xml", "export");
		string[] exports = Exports(output);
		// Three blocks show that every export was printed in full, through its closing line.
		Assert.Equal(3, exports.Length);
		// Numbers print without trailing zeros, as in SCALE_X='15.5', while colours print as RGBA
		// with three decimals.
		Assert.Contains("<Object type='WALLPAPER' X='0' Y='0' SCALE_X='15.5' SCALE_Y='10.5' SPRITE_NAME='wallpaperSewer' "
			+ "OTHER='backColor:RGBA(0.550, 0.650, 0.550, 1.000);frontColor:RGBA(0.900, 1.000, 0.900, 1.000);' />", exports[0]);
		Assert.Contains("<Object type='LEVEL_COLLISION_GRAPHICS' X='0' Y='0' OTHER='backgroundColor:RGBA(0.200, 0.350, 0.250, 1.000);"
			+ "solidSprite:solidSewer;attributeSprite:attributeSewer;help:firstLasers|firstSwitch;' />", exports[0]);
		Assert.Contains("<Object type='BACKGROUND_OBJECT' X='3' Y='1' SCALE_X='2' SCALE_Y='2' ROTATION_Z='90' SPRITE_NAME='key' "
			+ "OTHER='spriteMapSize:False;isHinged:False;hingeX:0;hingeY:0;' />", exports[0]);
		Assert.Contains("<Object type='MOTOR' X='-2' Y='-3' OTHER='defaultVelocity:40;triggeredVelocity:-20;' />", exports[1]);
		Assert.Contains("<Object type='BREAKABLE' X='0' Y='1' SCALE_X='1' SCALE_Y='1' ROTATION_Z='0' MASS='1' SPRITE_NAME='breakable' />", exports[1]);
		Assert.Contains("<Object type='HINGE' X='0' Y='1' />", exports[1]);
		// The hinge on nothing, placed at (5, 2), is dropped at load and is not exported.
		Assert.DoesNotContain("X='5' Y='2'", exports[1]);
		Assert.Contains("<Object type='BUBBLE' X='0' Y='0' OTHER='scale:2;USE_PROJECTILES:True;", exports[2]);

		string[] files = { "one.xml", "two.xml", "three.xml" };
		string data = Harness.NewDataFolder();
		// Each export is written to its own file in a fresh folder, to be loaded by a new process.
		for (int i = 0; i < 3; i++)
			File.WriteAllText(Path.Combine(data, files[i]), exports[i]);
		string again = Harness.Play(data, "--scene game", files.SelectMany(f => new[] { "loadfile " + f, "export" }).ToArray());
		Assert.DoesNotContain("Exception", again);
		// Loading each exported file and exporting it again gives the same text, block for block.
		Assert.Equal(exports, Exports(again));

		// A file that cannot be read is logged; the program goes on with the current level.
		string missing = Harness.Play(data, "--scene game", "loadfile one.xml", "loadfile missing.xml", "export");
		// The error text contains "Exception", so this run does not get the usual no-exception
		// check.
		Assert.Contains("Exception: FileNotFoundException", missing);
		// Only one.xml's export prints: the failed load neither replaced nor cleared that level.
		Assert.Equal(new[] { exports[0] }, Exports(missing));
	}

	/// <summary>The example's host in this process, in the game scene with the test levels in its working folder, for
	/// what the typed commands cannot reach; returns what it printed.</summary>
	static string InProcess(Action<Host> play)
	{
		// The current folder is saved so the finally block can restore it. The shared engine runs
		// in this process.
		string data = Harness.NewDataFolder(), cwd = Directory.GetCurrentDirectory();
		// Levels go under Assets/Levels in the data folder, the path the test name says a load
		// outside the build reads.
		Directory.CreateDirectory(Path.Combine(data, "Assets", "Levels"));
		foreach (string file in Directory.GetFiles(Levels))
			File.Copy(file, Path.Combine(data, "Assets", "Levels", Path.GetFileName(file)));
		var log = new StringWriter();
		// Logs go to this writer instead of stdout, so the caller gets exactly what the host
		// printed.
		var host = new Host(log, data, null);
		try
		{
			// Set before Start so the relative Assets/Levels path resolves in the data folder.
			Directory.SetCurrentDirectory(data);
			host.Start("game");
			play(host);
		}
		finally
		{
			// Leaving the game scene destroys its objects, so their event listeners go with them.
			Engine.LoadScene(Host.FirstScene);
			// Restores the folder, and sets the culture to invariant because a play action may
			// have changed it, as the culture test does.
			Directory.SetCurrentDirectory(cwd);
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
		// Checked after the finally block, so the engine, folder and culture are reset even when
		// this fails.
		Assert.DoesNotContain("Exception", log.ToString());
		return log.ToString();
	}

	[Fact]
	public void Fire_ItsHurtColliderBurnsThePlayer()
	{
		string output;
		// The collider's name contains a space, so it is quoted as one argument.
		Play(out output, "loadfile fire.xml", "wait 3", "touch Player(Clone) \"Fire(Clone)/Hurt collider\"", "wait 0.1", "show");
		Assert.Contains("sound Audio/PlayerDiesByFire on LevelUpdater", output);
		Assert.Contains("FailureScreen (0, 0)", output);
		// Only the text after the last fire death is searched, so a player line printed before the
		// burn does not count.
		Assert.DoesNotContain("Player(Clone) (", output.Substring(output.LastIndexOf("PlayerDiesByFire")));
	}

	[Fact]
	public void Editor_LoadLevelOutsideTheBuildReadsAssetsLevels()
	{
		string[] names = null;
		InProcess(host =>
		{
			// The second argument is false in both loads here.
			LevelLoader.loadLevel("cage.xml", false);
			host.Execute("wait 0.1");
			// Names are read inside the action, before InProcess loads the first scene and
			// destroys them.
			names = UnityEngine.Object.FindObjectsOfType(typeof(LevelObject)).Select(o => o.name).ToArray();
		});
		Assert.Equal("cage.xml", LevelLoader.CurrentlyLoadedLevelFileName);
		// The loader records the file name it was given. Exactly these four level objects exist,
		// in this order.
		Assert.Equal(new[] { "Solid(Clone)", "Player(Clone)", "Cage(Clone)", "Key(Clone)" }, names);

		// A machine whose culture writes decimal commas reads and exports the levels' numbers as any other does.
		var exports = new List<string>();
		InProcess(host =>
		{
			// The empty name is the invariant culture. "de-DE" writes decimal commas.
			foreach (string culture in new[] { "", "de-DE" })
				foreach (string file in new[] { "scenery.xml", "bubble.xml" })
				{
					CultureInfo.CurrentCulture = new CultureInfo(culture);
					LevelLoader.loadLevel(file, false);
					exports.Add(LevelLoader.getLevelXmlString());
				}
		});
		// The two exports made under the invariant culture equal the two made under "de-DE", file
		// for file.
		Assert.Equal(exports.Take(2), exports.Skip(2));
	}
}
