/*
 * Drives the game as a player would: it sends typed commands through Program.Command, reads the
 * text that Program.Screen returns, and checks the values that PlayerPrefs saves. The constructor
 * points PlayerPrefs at a new temporary file and sends console output into a log, which Banners
 * searches and Dispose gives back. Start writes the saved lines before Program.Start loads them.
 * PlayerPrefs.path and the engine's object lists are static, so the assembly attribute runs the
 * tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Plays the scenes that the example builds with its typed commands, each test on saved values of
/// its own in a file that is deleted afterwards.
/// </summary>
public class GameTests : IDisposable {
	readonly StringWriter log = new StringWriter ();
	readonly TextWriter console = Console.Out;

	public GameTests () {
		// GetTempFileName also creates the file empty, so every test starts from a file of its
		// own.
		PlayerPrefs.path = Path.GetTempFileName ();
		Console.SetOut (log);
	}

	public void Dispose () {
		Console.SetOut (console);
		File.Delete (PlayerPrefs.path);
	}

	/// <summary>
	/// An empty string leaves a file with no lines, so Load finds no keys. Lines are separated by
	/// \n, and each must be key=value with an integer, or Load throws.
	/// </summary>
	static void Start (string saved = "") {
		File.WriteAllText (PlayerPrefs.path, saved);
		Program.Start ();
	}

	/// <summary>
	/// Only the screen after the last command is returned. With no commands the result is null.
	/// </summary>
	static string Do (params string[] commands) {
		string screen = null;
		foreach (string command in commands)
			screen = Program.Command (command);
		return screen;
	}

	/// <summary>
	/// The digits right after the pattern are read: "Speed: 60 km/h" with "Speed: " gives 60. With
	/// no match the group is empty, and int.Parse throws, which fails the test.
	/// </summary>
	static int Number (string screen, string pattern) {
		return int.Parse (Regex.Match (screen, pattern + @"(\d+)").Groups [1].Value);
	}

	int Banners () {
		return Regex.Matches (log.ToString (), "banner asked for").Count;
	}

	/// <summary>
	/// Holds the speed between 29 and 35 km/h until the train is at z or the level is lost.
	/// </summary>
	static string Cruise (float z) {
		string screen = Program.Screen ();
		// Each round is one command. "gas 1" holds Gas for 50 steps of 0.02 s plus the two frames
		// that Command adds, and "wait 1" runs 50 steps. Lower-case names still find the buttons
		// because Command compares names ignoring case.
		while (Program.game.train.transform.position.z < z && !Program.game.LosePanel.activeSelf)
			screen = Do (Number (screen, "Speed: ") < 30 ? "gas 1" : "wait 1");
		return screen;
	}

	[Fact]
	public void FirstStartStoresTheMissingKeysForTheNextRun () {
		Start ("scores=50");
		// Reloading from disk checks what was written to the file, not only what is held in
		// memory. The -1 marks a key that is missing.
		PlayerPrefs.Load ();
		Assert.Equal (new[] { 0, 0, 1, 50, 1 }, new[] { "tutorial", "restarted", "level", "scores", "MaxLevel" }.Select (k => PlayerPrefs.GetInt (k, -1)));
	}

	[Fact]
	public void RestartingALevelAsksTheMenuForTheBannerOnce () {
		Start ("tutorial=1");
		Do ("Play", "Level1", "Menu", "Restart", "Menu", "Levels");
		int banners = Banners ();
		Do ("Back");
		Assert.Equal (banners + 1, Banners ());
		Assert.Equal (0, PlayerPrefs.GetInt ("restarted", -1));
		Program.Start ();
		Assert.Equal (banners + 1, Banners ());
	}

	[Fact]
	public void PlayOpensLevelSelectionAndExitEnds () {
		Start ();
		Assert.StartsWith ("== select_level ==", Do ("Play"));
		Assert.Equal ("bye", Do ("Back", "Exit"));
		Assert.True (Engine.quit);
	}

	[Fact]
	public void LevelSelectionOpensLevelsUpToMaxLevelAndShowsTheScores () {
		Start ("MaxLevel=3\nscores=120");
		string screen = Do ("Play");
		Assert.Equal (1, Banners ());
		Assert.Contains ("Scores: 120", screen);
		// The order is that of the Add calls in BuildSelectLevel. Widgets that are not active are
		// left out, so Level2Locked and Level3Locked must be hidden here.
		Assert.Contains ("buttons: Level1, Level2, Level3, Level4Locked, Level5Locked, Back", screen);
		Assert.Equal ("no button Level4 on screen", Do ("Level4"));
		Do ("Level5Locked");
		Assert.Equal ("select_level", Engine.scene);
	}

	[Fact]
	public void TappingAnOpenLevelStartsTheGameAtIt () {
		Start ("MaxLevel=2\ntutorial=1");
		Assert.Contains ("CheckPoints: 0 / 8", Do ("Play", "Level2"));
		Assert.Equal (2, PlayerPrefs.GetInt ("level", 0));
	}

	[Fact]
	public void BackAndEscapeReturnToTheMenu () {
		Start ();
		Assert.StartsWith ("== menu ==", Do ("Play", "Back"));
		Assert.StartsWith ("== menu ==", Do ("Play", "escape"));
	}

	[Fact]
	public void LevelStartBuildsTheTrackAndOpensTheTutorialOnTheFirstGameOnly () {
		Start ();
		Do ("Play", "Level1");
		Assert.Equal (2, Banners ());
		Assert.True (Program.game.TutorialPanel.activeSelf);
		Assert.Equal (5, Engine.objects.Count (o => o.GetComponent<MapScript> () != null));
		// The crush box is 40 deep and the train's box is 1 deep, so they overlap once the train
		// is within 20.5 of 450, that is past z 429.5. This is why
		// RunningIntoTheEndOfTheTrackLoses allows a position of up to 431.
		Assert.Equal (450f, Engine.objects.Single (o => o.tag == "crush_point").transform.position.z);
		string screen = Do ("Close");
		// Screen joins lines with Environment.NewLine, so carriage returns are dropped before
		// matching. The three labels follow each other in the order they were added.
		Assert.Contains ("Speed: 0 km/h\nTime: 01:00\nCheckPoints: 0 / 5", screen.Replace ("\r", ""));
		Assert.Contains ("finish at 405 m", screen);
		Do ("Menu", "Restart");
		Assert.False (Program.game.TutorialPanel.activeSelf);
	}

	[Fact]
	public void GasAndBrakeMoveTheTrainAndWagonAlongTheTrack () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		Assert.Contains ("Speed: 60 km/h", Do ("gas 13"));
		Transform train = Program.game.train.transform;
		Assert.True (GameScript.START_POINT > 8 && GameScript.VAGON_POINT > 8);
		Assert.Equal (train.position.z - 3f, Program.game.vagon.transform.position.z, 2);
		Assert.Equal (train.position.z + 2f, Program.game.MiniCamera.transform.position.z, 2);
		int coasted = 60 - Number (Do ("wait 2"), "Speed: ");
		int braked = 60 - coasted - Number (Do ("brake 2"), "Speed: ");
		Assert.True (coasted > 0 && braked > 2 * coasted);
	}

	[Fact]
	public void CountdownRunsCheckpointsSetTheNextTimeAndTimeOutLoses () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		// Waiting 3.1 s is 155 steps of 0.02 s.
		Assert.Contains ("Time: 00:57", Do ("wait 3.1"));
		string screen = Cruise (40f);
		Assert.Contains ("CheckPoints: 1 / 5", screen);
		// "Time: 0" reads the minutes and "Time: 0.:" reads the seconds, so 00:57 gives 0 * 60 +
		// 57 = 57.
		Assert.True (Number (screen, "Time: 0") * 60 + Number (screen, "Time: 0.:") > 50);
		screen = Do ("wait 105");
		Assert.True (Program.game.LosePanel.activeSelf);
		// The seconds left at the checkpoint are the bonus: 60 less the 13 or more it took.
		int bonus = Number (screen, "LoseScores: SCORES ") - Number (screen, "LoseTime: TIME ") - 10;
		Assert.InRange (bonus, 31, 47);
	}

	[Fact]
	public void DangerZoneWarnsAndLosesAtOrOverItsLimit () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		Assert.DoesNotContain ("Warning", Cruise (20f));
		Assert.Contains ("Warning: REDUCE SPEED (<40)", Cruise (30f));
		Assert.Contains ("Warning: REDUCE SPEED (<40)", Cruise (80f));
		Assert.DoesNotContain ("Warning", Cruise (110f));
		Assert.False (Program.game.LosePanel.activeSelf);
		Do ("gas 20");
		Assert.True (Program.game.LosePanel.activeSelf);
	}

	[Fact]
	public void DangerZoneRunningToTheEndOfItsMapEndsThere () {
		Start ("tutorial=1");
		// The scene builder is wrapped so that the danger zones move to each prefab's last three
		// points before the step that starts the scripts. Program.Start assigns the scene again,
		// so the wrapper lasts only for this test.
		Action build = Engine.scenes ["game"];
		Engine.scenes ["game"] = () => {
			build ();
			foreach (GameObject map in Program.game.mapPrefabs)
				map.GetComponent<MapScript> ().dangerRegion = map.GetComponent<MapScript> ().points.Skip (7).ToArray ();
		};
		Do ("Play", "Level1");
		Assert.Contains ("Warning", Cruise (120f));
		Assert.DoesNotContain ("Warning", Cruise (145f));
		Assert.False (Program.game.LosePanel.activeSelf);
	}

	[Fact]
	public void DangerZoneLimitIsLowerAtHigherLevels () {
		Start ("tutorial=1\nMaxLevel=2");
		Do ("Play", "Level2");
		Assert.Contains ("Warning: REDUCE SPEED (<37)", Cruise (80f));
	}

	[Fact]
	public void StoppingAfterTheFinishWinsAndUnlocksTheNextLevel () {
		Start ("tutorial=1\nscores=7");
		Do ("Play", "Level1");
		Cruise (406f);
		string screen = Do ("brake 6");
		Assert.True (Program.game.WinPanel.activeSelf);
		Assert.Contains ("CheckPoints: 5 / 5", screen);
		Assert.Matches ("WinTime: TIME [0-9]+ SEC", screen);
		Assert.Equal (7 + Number (screen, "WinScores: SCORES "), PlayerPrefs.GetInt ("scores", 0));
		Assert.Equal (2, PlayerPrefs.GetInt ("MaxLevel", 0));
	}

	[Fact]
	public void RunningIntoTheEndOfTheTrackLoses () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		Cruise (440f);
		Assert.True (Program.game.LosePanel.activeSelf);
		Assert.InRange (Program.game.train.transform.position.z, 405f, 431f);
	}

	[Fact]
	public void LosePanelShowsScoresAndTimeAndAddsThemToTheTotal () {
		Start ("tutorial=1\nscores=7");
		// The train is left at rest for 63 s, which is longer than the 60 s countdown.
		string screen = Do ("Play", "Level1", "wait 63");
		Assert.Contains ("LoseScores: SCORES 61", screen);
		Assert.Contains ("LoseTime: TIME 61 SEC", screen);
		Do ("Restart", "wait 63");
		// Both losses are expected to add 61, so 7 + 61 + 61 = 129.
		Assert.Equal (7 + 61 + 61, PlayerPrefs.GetInt ("scores", 0));
	}

	[Fact]
	public void PauseStopsTheCountdownUntilResume () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		// The test asserts that pausing sets Time.timeScale to 0. Step then skips FixedUpdate and
		// the triggers and gives deltaTime 0, so coroutine waits do not run down.
		string screen = Do ("Menu", "wait 5");
		Assert.Contains ("Time: 01:00", screen);
		Assert.Contains ("buttons: Resume, Restart, Levels", screen);
		Assert.Equal (0f, Time.timeScale);
		Assert.Contains ("Time: 00:58", Do ("Resume", "wait 2.1"));
		Do ("escape");
		Assert.True (Program.game.PausePanel.activeSelf);
	}

	[Fact]
	public void TutorialButtonOpensItAndTheGameWaitsUntilClose () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		string screen = Do ("Tutorial", "wait 5");
		Assert.Contains ("Time: 01:00", screen);
		Assert.Contains ("buttons: Close", screen);
		Assert.Contains ("buttons: Menu, Tutorial, Horn, Camera, Gas, Brake", Do ("Close"));
		Assert.False (Program.game.TutorialPanel.activeSelf);
	}

	[Fact]
	public void CameraCyclesItsPoints () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		Assert.Contains ("view 60; cab shows", Do ("Camera"));
		Assert.Contains ("view 45; cab hidden", Do ("Camera"));
		Assert.Contains ("view 60; cab hidden", Do ("Camera"));
	}

	[Fact]
	public void HornPlaysForNineSeconds () {
		Start ("tutorial=1");
		Do ("Play", "Level1");
		// The Horn command itself runs two frames, so the checks fall at 0.04 + 8.9 = 8.94 s and
		// at 9.14 s.
		Assert.Contains ("horn plays", Do ("Horn", "wait 8.9"));
		Assert.Contains ("horn off", Do ("wait 0.2"));
	}

	[Fact]
	public void HornIsIgnoredWhileItPlays () {
		Start ("tutorial=1");
		Do ("Play", "Level1", "Horn", "wait 5", "Horn", "wait 5");
		// The presses fall at 0, 5.04 and 10.08 s, and the check at 15.12 s. If the second press
		// restarted the horn, it would play until 14.04, the third press would be ignored, and the
		// horn would be off at the check. If the second press is ignored, the horn stops at 9, and
		// the third press makes it play until 19.08.
		Assert.Contains ("horn plays", Do ("Horn", "wait 5"));
	}

	[Fact]
	public void RestartLevelsAndNextLevelAfterAWinBelowTheHighestUnlocked () {
		Start ("tutorial=1\nMaxLevel=3");
		Do ("Play", "Level2", "Menu");
		Assert.Contains ("CheckPoints: 0 / 8", Do ("Restart"));
		Assert.StartsWith ("== select_level ==", Do ("Menu", "Levels"));
		Do ("Level1");
		Cruise (406f);
		Do ("brake 6");
		Assert.Equal (3, PlayerPrefs.GetInt ("MaxLevel", 0));
		Assert.Contains ("CheckPoints: 0 / 8", Do ("Next"));
		Assert.Equal (2, PlayerPrefs.GetInt ("level", 0));
	}

	[Fact]
	public void NextLevelAfterTheLastOpensLevelSelection () {
		Start ("tutorial=1\nMaxLevel=5");
		Do ("Play", "Level5");
		// NextLevel is called directly because no Win panel is on screen. "wait 0.04" is two
		// steps: one loads the scene that was asked for and one starts its scripts.
		Program.game.NextLevel ();
		Assert.StartsWith ("== select_level ==", Do ("wait 0.04"));
	}
}
