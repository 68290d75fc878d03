// The engine's part for the scripts of src/: builds the three scenes in code by name, starts the
// menu, and turns typed commands into taps, held buttons, the back key and passing game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// A button, text or panel of the scene; it is on screen while it and its parent are active.
	/// </summary>
	class Widget {
		public string name;
		public GameObject gameObject;
		public GameObject parent;
		public Action down;
		public Action up;
		public bool panel;
	}

	static readonly List<Widget> widgets = new List<Widget> ();
	public static GameScript game;

	public static void Main () {
		Start ();
		Console.WriteLine (Screen ());
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null)
			Console.WriteLine (Command (line));
	}

	/// <summary>
	/// Starts as the device does: reads the saved values and loads the menu.
	/// </summary>
	public static void Start () {
		Engine.scenes ["menu"] = BuildMenu;
		Engine.scenes ["select_level"] = BuildSelectLevel;
		Engine.scenes ["game"] = BuildGame;
		Engine.quit = false;
		PlayerPrefs.Load ();
		Application.LoadLevel ("menu");
		Frames ();
	}

	/// <summary>
	/// One step loads a scene that was asked for, the next starts its scripts.
	/// </summary>
	static void Frames () {
		Engine.Step ();
		Engine.Step ();
	}

	/// <summary>
	/// Runs one typed command and returns what the player sees then.
	/// </summary>
	public static string Command (string line) {
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		float seconds = 0f;
		if (words.Length > 1 && !float.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			return "not a number of seconds: " + words [1];
		if (words.Length == 0) {
		} else if (words [0] == "wait") {
			Engine.Run (seconds);
		} else if (words [0] == "escape") {
			Input.Press (KeyCode.Escape);
			Frames ();
		} else {
			Widget button = Shown ().FirstOrDefault (w => w.down != null && string.Equals (w.name, words [0], StringComparison.OrdinalIgnoreCase));
			if (button == null)
				return "no button " + words [0] + " on screen";
			button.down ();
			Engine.Run (seconds);
			Frames ();
			button.up?.Invoke ();
		}
		return Engine.quit ? "bye" : Screen ();
	}

	static IEnumerable<Widget> Shown () {
		return widgets.Where (w => w.gameObject.activeSelf && (w.parent == null || w.parent.activeSelf));
	}

	public static string Screen () {
		List<string> lines = new List<string> { "== " + Engine.scene + " ==" };
		List<Widget> shown = Shown ().ToList ();
		foreach (Widget w in shown) {
			if (w.gameObject.GetComponent<Text> () != null)
				lines.Add (w.name + ": " + w.gameObject.GetComponent<Text> ().text);
		}
		lines.Add ("buttons: " + string.Join (", ", shown.Where (w => w.down != null).Select (w => w.name)));
		lines.Add ("panels: " + string.Join (", ", shown.Where (w => w.panel).Select (w => w.name)));
		if (Engine.scene == "game") {
			float finish = Engine.objects.Find (o => o.tag == "finish_point").transform.position.z;
			lines.Add (string.Format (CultureInfo.InvariantCulture, "train at {0:0.0} m, finish at {1:0} m; view {2}; cab {3}; horn {4}",
				game.train.transform.position.z, finish, Camera.main.fieldOfView, game.cabina.activeSelf ? "shows" : "hidden", game.beepClip.isPlaying ? "plays" : "off"));
		}
		return string.Join (Environment.NewLine, lines);
	}

	static GameObject Add (string name, GameObject parent, Action down = null, Action up = null, bool panel = false) {
		GameObject o = new GameObject (name);
		widgets.Add (new Widget { name = name, gameObject = o, parent = parent, down = down, up = up, panel = panel });
		return o;
	}

	static GameObject Label (string name, GameObject parent = null) {
		GameObject o = Add (name, parent);
		o.AddComponent<Text> ();
		return o;
	}

	static void BuildMenu () {
		widgets.Clear ();
		MenuScript menu = new GameObject ("Menu").AddComponent<MenuScript> ();
		Add ("Play", null, menu.GoToSelectLevel);
		Add ("Exit", null, menu.ExitFromGame);
	}

	static void BuildSelectLevel () {
		widgets.Clear ();
		LevelsScript levels = new GameObject ("Levels").AddComponent<LevelsScript> ();
		levels.ScoresText = Label ("Scores");
		Action[] goTo = { levels.GoToLevel1, levels.GoToLevel2, levels.GoToLevel3, levels.GoToLevel4, levels.GoToLevel5 };
		levels.LevelButtons = Enumerable.Range (0, 5).Select (i => Add ("Level" + (i + 1), null, goTo [i])).ToArray ();
		// A locked level's button is a picture that does nothing when tapped.
		levels.LevelButtonsDisabled = Enumerable.Range (2, 4).Select (i => Add ("Level" + i + "Locked", null, () => { })).ToArray ();
		Add ("Back", null, levels.BackToMenu);
	}

	static void BuildGame () {
		widgets.Clear ();
		game = new GameObject ("Game").AddComponent<GameScript> ();
		GameObject camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		game.MiniCamera = new GameObject ("MiniCamera");
		game.cameraPoints = Enumerable.Range (0, 3).Select (i => new GameObject ("CameraPoint" + i)).ToArray ();
		game.cabina = new GameObject ("Cab");
		game.beepClip = new GameObject ("Horn sound").AddComponent<AudioSource> ();
		// The train and its wagon stand on the start map, between its points at -5 and 5.
		game.train = new GameObject ("Train");
		game.train.AddComponent<TrainScript> ();
		game.train.AddComponent<BoxCollider> ();
		game.vagon = new GameObject ("Wagon");
		game.vagon.transform.position = new Vector3 (0f, 0f, -3f);
		game.vagon.AddComponent<Vagon> ();
		game.vagon.AddComponent<BoxCollider> ();

		game.SpeedImage = new GameObject ("SpeedImage");
		game.SpeedText = Label ("Speed");
		game.TimeImage = new GameObject ("TimeImage");
		game.TimeText = Label ("Time");
		game.CheckPointImage = new GameObject ("CheckPointImage");
		game.CheckPointsText = Label ("CheckPoints");
		game.WarningText = Label ("Warning");
		game.MenuButton = Add ("Menu", null, game.BackToSelectLevel);
		game.TutorialButton = Add ("Tutorial", null, game.OpenTutorial);
		game.ClaksonButton = Add ("Horn", null, game.SetBeep);
		game.CameraButton = Add ("Camera", null, game.SetCameraPosition);
		game.GasButton = Add ("Gas", null, game.SetForwardTrue, game.SetForwardFalse);
		game.BreakButton = Add ("Brake", null, game.SetBackwardTrue, game.SetBackwardFalse);

		game.PausePanel = Add ("Pause", null, panel: true);
		Add ("Resume", game.PausePanel, game.BackToGame);
		Add ("Restart", game.PausePanel, game.RestartLevel);
		Add ("Levels", game.PausePanel, game.GoToMenuLevel);
		game.WinPanel = Add ("Win", null, panel: true);
		game.WinScoresText = Label ("WinScores", game.WinPanel);
		game.WinTimeText = Label ("WinTime", game.WinPanel);
		Add ("Next", game.WinPanel, game.NextLevel);
		Add ("Restart", game.WinPanel, game.RestartLevel);
		Add ("Levels", game.WinPanel, game.GoToMenuLevel);
		game.LosePanel = Add ("Lose", null, panel: true);
		game.LoseScoresText = Label ("LoseScores", game.LosePanel);
		game.LoseTimeText = Label ("LoseTime", game.LosePanel);
		Add ("Restart", game.LosePanel, game.RestartLevel);
		Add ("Levels", game.LosePanel, game.GoToMenuLevel);
		game.TutorialPanel = Add ("Tutorial", null, panel: true);
		game.TutorialPanel.SetActive (false);
		Add ("Close", game.TutorialPanel, game.CloseTutorial);

		game.FinishPoint = Trigger ("FinishPoint", "finish_point", new Vector3 (6f, 6f, 1f));
		// Reaches 20 units back from the end of the track, so a train running past the finish meets
		// it before it passes the last map's last two points.
		game.FinishPrefab = Trigger ("Finish", "crush_point", new Vector3 (6f, 6f, 40f));
		game.mapPrefabs = Enumerable.Range (0, 5).Select (Map).ToArray ();
	}

	static GameObject Trigger (string name, string tag, Vector3 size) {
		GameObject o = new GameObject (name);
		o.tag = tag;
		BoxCollider box = o.AddComponent<BoxCollider> ();
		box.size = size;
		box.isTrigger = true;
		Engine.Asset (o);
		return o;
	}

	/// <summary>
	/// A map prefab: ten points 10 units apart along the 100 units of z from its origin. Prefab 1,
	/// the start and finish map, has no danger zone; the others have one at points 4 to 6.
	/// </summary>
	static GameObject Map (int index) {
		GameObject map = new GameObject ("Map" + index);
		MapScript script = map.AddComponent<MapScript> ();
		script.points = new GameObject[10];
		for (int i = 0; i < 10; i++) {
			script.points [i] = new GameObject ("point" + i);
			script.points [i].transform.position = new Vector3 (0f, 0f, 5f + 10f * i);
			script.points [i].AddComponent<BoxCollider> ();
			Engine.Asset (script.points [i]);
		}
		script.dangerRegion = index == 1 ? new GameObject[0] : script.points.Skip (4).Take (3).ToArray ();
		Engine.Asset (map);
		return map;
	}
}
