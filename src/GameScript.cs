/*
 * Runs one level of a train driving game. Start resets the shared static flags, reads the level
 * from PlayerPrefs and builds a track of random map prefabs with path points, checkpoints, per-map
 * time limits and danger zones. FixedUpdate moves the train and vagon toward their target points,
 * applies gas and brake, enforces danger-zone speed limits, and turns checkpoint, finish and crash
 * flags into time, score and the win or lose panel. Update runs the countdown and the cameras.
 * TrainScript and Vagon advance the target indices and set the static flags on trigger contact, so
 * those statics link the scripts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameScript : MonoBehaviour {

	public AudioSource beepClip;



	public GameObject MiniCamera;
	public GameObject PausePanel;
	public GameObject MenuButton;
	public GameObject TutorialButton;
	public GameObject ClaksonButton;
	public GameObject CameraButton;
	public GameObject SpeedText;
	public GameObject TimeText;
	public GameObject CheckPointsText;
	public GameObject SpeedImage;
	public GameObject CheckPointImage;
	public GameObject TimeImage;
	public GameObject GasButton;
	public GameObject BreakButton;
	public GameObject[] mapPrefabs;
	public GameObject[] cameraPoints;
	/// <summary>
	/// Index into cameraPoints; SetCameraPosition cycles it, showing cabina at 1 and narrowing the
	/// field of view at 2.
	/// </summary>
	private int cam = 0;

	public GameObject train;
	public GameObject cabina;
	public GameObject vagon;

	/// <summary>
	/// Current level, 1 to 5; CreateLocations indexes levelsLength with level - 1, and speed
	/// limits, time limits and scores all scale with it.
	/// </summary>
	public static int level = 1;
	private bool forward = false;
	private bool backward = false;
	private float speed = 0f;

	/// <summary>
	/// Index in points of the point the train is heading for; GetStartPoint sets it and TrainScript
	/// adds one on each point trigger.
	/// </summary>
	public static int START_POINT = -1;
	/// <summary>
	/// Same for the vagon: index in pointsVagons, advanced by Vagon on each vagon_point trigger.
	/// Both lists share one numbering.
	/// </summary>
	public static int VAGON_POINT = -1;

	private List<GameObject> points;
	private List<GameObject> pointsVagons;
	private List<GameObject> dangerousPoints;
	private List<int> dangerousMaps;

	/// <summary>
	/// checkpointsList holds the point index that opens each added map, plus the finish point on
	/// the last map; secondsList holds the start map's time and then one time per added map, so
	/// both lists have the same count.
	/// </summary>
	private List<int> checkpointsList;
	private List<int> secondsList;

	/// <summary>
	/// Parallel lists: entry k of each gives the first and last point index, inclusive, of the kth
	/// danger zone.
	/// </summary>
	private List<int> startDangerList;
	private List<int> endDangerList;

	public GameObject FinishPoint;

	/// <summary>
	/// Static so TrainScript can set them; statics keep their values across scene loads, which is
	/// why Start resets them.
	/// </summary>
	public static bool PAUSED = false;
	public static bool FINISHED = false;
	public static bool LOST = false;
	public static bool WIN = false;

	private int scores = 0;
	private int scoresPrefs = 0;

	public GameObject LosePanel;
	public GameObject LoseScoresText;
	public GameObject LoseTimeText;

	public GameObject WinPanel;
	public GameObject WinScoresText;
	public GameObject WinTimeText;

	public GameObject TutorialPanel;

	/// <summary>
	/// Set by TrainScript on every point trigger; FixedUpdate checks it against checkpointsList and
	/// clears it.
	/// </summary>
	public static bool NEW_CHECKPOINT = false;

	/// <summary>
	/// seconds counts down the time left on the current map, mainSeconds counts total elapsed
	/// seconds, and bonusTime sums the seconds left at each checkpoint.
	/// </summary>
	private int seconds = 0;
	private int mainSeconds = 0;
	private int secondsStart = 0;
	private int bonusTime = 0;

	/// <summary>
	/// Checkpoints reached so far; also the index into secondsList for the current map's time.
	/// </summary>
	private	int location = 0;

	/// <summary>
	/// Track length per level; CreateLocations adds one map per 100 units down to 0, so 300 gives 4
	/// maps after the start map.
	/// </summary>
	private float[] levelsLength = {300f, 600f, 900f, 1200f, 1500f};
	/// <summary>
	/// Base seconds per map prefab index, reduced per level in CreateLocations.
	/// </summary>
	private int[] mapsTime = {100, 60, 80, 60, 100};

	private float maxSpeed = 6f;

	/// <summary>
	/// Index into startDangerList and endDangerList, set by FindNearPoint for the zone it finds.
	/// </summary>
	private int dangerZone = -1;
	private int startDangerZonePoint = -1;
	private int endDangerZonePoint = -1;

	private bool START_TRAIN_BEEP = false;

	public GameObject FinishPrefab;
	public GameObject WarningText;
	private bool warning = false;
	/// <summary>
	/// Counts down one second of frame time for the clock in Update.
	/// </summary>
	private float timer = 1f;

	// Use this for initialization
	void Start () {
		// MenuScript seeds this key as 0, so the tutorial opens on the first game only; setting it
		// to 1 stops it reopening.
		if (PlayerPrefs.HasKey ("tutorial") && PlayerPrefs.GetInt ("tutorial", 0) == 0) {
			PlayerPrefs.SetInt ("tutorial", 1);
			PlayerPrefs.Save ();
			OpenTutorial ();
		}
			
		OSHookBridge.TryToShowBanner ();
		
		// Time.timeScale is global and the pause menus set it to 0, so a level loaded from a
		// paused state needs it restored.
		Time.timeScale = 1f;
		bonusTime = 0;
		seconds = 0;
		mainSeconds = 0;
		scoresPrefs = PlayerPrefs.GetInt ("scores", 0);
		scores = 0;
		cam = 0;
		// VAGON_POINT is not reset here; CreateLocations assigns both indices.
		START_POINT = -1;
		NEW_CHECKPOINT = false;
		PAUSED = false;
		FINISHED = false;
		LOST = false;
		WIN = false;
		WarningText.SetActive (false);
		LosePanel.SetActive (false);
		WinPanel.SetActive (false);
		cabina.SetActive (false);
		PausePanel.SetActive (false);

		level = PlayerPrefs.GetInt ("level", 1);

		// Must run before the HUD texts below, since it creates checkpointsList and sets seconds.
		CreateLocations ();

		CheckPointsText.GetComponent<Text>().text = (location).ToString() + " / " + (checkpointsList.Count).ToString();
		TimeText.GetComponent<Text>().text = FormatTime(seconds);
		SpeedText.GetComponent<Text> ().text = ((int)(speed * 10f)).ToString () + " km/h";
	}

	void FixedUpdate () {
		if (PAUSED == false) {
			if (forward == true) {
				// Gas adds 0.01 per fixed step up to 6, shown as 60 km/h; at the default 0.02 s
				// step, full speed takes 12 seconds from rest.
				if (speed < 6f) {
					speed += 0.01f;
					if (speed > 6f)
						speed = 6f;
				}
			} else {
				if (speed > 0f) {
					// Coasting: the loss per step shrinks with level, 0.0045 at level 1 and 0.0025
					// at level 5, so the train rolls farther on higher levels.
					speed -= 0.005f - level * 0.0005f;
					if (speed < 0f)
						speed = 0f;
				}
			}

			if (backward == true) {
				if (speed > 0f) {
					// The brake works on top of coasting: level 1 removes 0.009 more per step,
					// level 5 only 0.005.
					speed -= 0.01f - level * 0.001f;
					if (speed < 0f)
						speed = 0f;
				}
			}
			if (speed != 0f) {

				//start warning

				if (startDangerZonePoint != -1 && endDangerZonePoint != -1) {
					// A zone is being tracked: inside its range the limit applies, and reaching or
					// exceeding it loses the level.
					if (startDangerZonePoint <= START_POINT && START_POINT <= endDangerZonePoint) {//set speed limit
						WarningText.SetActive (true);
						// The limit falls by 0.3 per level: level 3 gives 3.4, shown as <34.
						maxSpeed = 4f - ((level - 1) * 0.3f);
						WarningText.GetComponent<Text> ().text = "REDUCE SPEED (<" + ((int)(maxSpeed * 10)).ToString () + ")";
						warning = true;
						if (speed >= maxSpeed) {
							LOST = true;
						}
					} else {
						// The zone is dropped only once the train's target passes its end, so the
						// next step searches again.
						if (START_POINT > endDangerZonePoint) {
							warning = false;
							maxSpeed = 6f;
							startDangerZonePoint = -1;
							endDangerZonePoint = -1;
							WarningText.SetActive (false);
						}
					}
				} else {//find danger zone
					// No zone is tracked: FindNearPoint gives the nearest zone start ahead and
					// sets dangerZone, which selects the matching end.
					startDangerZonePoint = FindNearPoint ();
					if (startDangerZonePoint != -1) {
						endDangerZonePoint = endDangerList [dangerZone];
						// Warns once the zone start is 5 or fewer points ahead; both indices stay
						// set, so the next step takes the tracked branch, where losing is checked.
						if (startDangerZonePoint - START_POINT <= 5 || (startDangerZonePoint <= START_POINT && START_POINT <= endDangerZonePoint)) {
							warning = true;
							WarningText.SetActive (true);
							maxSpeed = 4f - ((level - 1) * 0.3f);
							WarningText.GetComponent<Text> ().text = "REDUCE SPEED (<" + ((int)(maxSpeed * 10)).ToString () + ")";
						} else {
							// Farther ahead: searched again next step, until the warning is due.
							startDangerZonePoint = -1;
						}
					} else {
						// No zone lies ahead at all: clear the warning and restore the full limit.
						warning = false;
						startDangerZonePoint = -1;
						endDangerZonePoint = -1;
						maxSpeed = 6f;
						WarningText.SetActive (false);
					}
				}

				//end warning

				train.transform.position = Vector3.MoveTowards (train.transform.position, points [START_POINT].transform.position, Time.fixedDeltaTime * speed);
				vagon.transform.position = Vector3.MoveTowards (vagon.transform.position, pointsVagons [VAGON_POINT].transform.position, Time.fixedDeltaTime * speed);
			}

			// Winning needs the finish flag from TrainScript and a full stop; the WIN check keeps
			// this to one pass.
			if (speed == 0f && FINISHED == true && WIN == false) {
				location++;
				// Counts the final stop as a checkpoint, capped at the total so the HUD reads N /
				// N.
				if (checkpointsList.Count < location) {
					location = checkpointsList.Count;
				}
				CheckPointsText.GetComponent<Text>().text = (location).ToString() + " / " + (checkpointsList.Count).ToString();
				WIN = true;
			}

			SpeedText.GetComponent<Text> ().text = ((int)(speed * 10f)).ToString () + " km/h";

			if (NEW_CHECKPOINT == true) {
				// START_POINT has already moved to the next point, so this matches when the new
				// target opens a map or is the finish point.
				if (FindCheckpointInList (START_POINT)) {
					// Seconds left on the finished map become bonus, and the clock then restarts
					// with the next map's time.
					bonusTime += seconds;
					location++;
					// Capping at Count - 1 keeps secondsList[location] in range, since both lists
					// have the same count.
					if (checkpointsList.Count - 1 < location) {
						location = checkpointsList.Count - 1;
					}
					CheckPointsText.GetComponent<Text>().text = (location).ToString() + " / " + (checkpointsList.Count).ToString();
					seconds = secondsList [location];
					TimeText.GetComponent<Text>().text = FormatTime(seconds);
				}
				NEW_CHECKPOINT = false;
			}

			if (LOST == true) {
				WarningText.SetActive (false);
				SpeedImage.SetActive (false);
				CheckPointImage.SetActive (false);
				TimeImage.SetActive (false);
				StopAllCoroutines ();
				LosePanel.SetActive(true);
				// Lose score: for example, bonusTime 40 at level 2 with 120 seconds and 3
				// checkpoints gives 80 + 120 + 30 = 230. The score is added to the saved total.
				scores = bonusTime * level + mainSeconds + location * 10;
				scoresPrefs += scores;
				LoseScoresText.GetComponent<Text>().text = "SCORES " + scores.ToString();
				LoseTimeText.GetComponent<Text>().text = "TIME " + mainSeconds.ToString() + " SEC";
				PlayerPrefs.SetInt ("scores", scoresPrefs);
				PlayerPrefs.Save ();
				// Setting PAUSED stops both update loops, so this block runs once.
				PAUSED = true;
			}

			if (WIN == true) {
				WarningText.SetActive (false);
				SpeedImage.SetActive (false);
				CheckPointImage.SetActive (false);
				TimeImage.SetActive (false);
				StopAllCoroutines ();
				WinPanel.SetActive(true);
				// A win adds level * 100 to the lose formula: the example above at level 2 gives
				// 430.
				scores = level * 100 + (bonusTime * level + mainSeconds + location * 10);
				scoresPrefs += scores;
				WinScoresText.GetComponent<Text>().text = "SCORES " + scores.ToString();
				WinTimeText.GetComponent<Text>().text = "TIME " + mainSeconds.ToString() + " SEC";
				int maxPref = PlayerPrefs.GetInt ("MaxLevel", 1);
				// Unlocks the next level when this one is the highest reached; for example,
				// winning level 2 with MaxLevel 2 stores 3.
				if(level >= maxPref)
					PlayerPrefs.SetInt ("MaxLevel", ++maxPref);
				PlayerPrefs.SetInt ("scores", scoresPrefs);
				PlayerPrefs.Save ();
				PAUSED = true;
			}

		}
	}

	void Update(){
		if (PAUSED == false) {
			//timer
			timer -= Time.deltaTime;
			// Each full second, the map clock drops by one and the total rises by one.
			if (timer <= 0f) {
				seconds--;
				mainSeconds++;
				TimeText.GetComponent<Text>().text = FormatTime(seconds);
				// Zero still plays; the level is lost once the clock goes below it.
				if (seconds < 0f) {
					LOST = true;
				}
				timer = 1f;
			}

			// Follows the train in x and z, 2 units ahead, keeping its own height.
			MiniCamera.transform.position = new Vector3(train.transform.position.x, MiniCamera.transform.position.y, train.transform.position.z + 2f);

			// Snapped to every frame, so the chosen camera point carries the view.
			Camera.main.transform.position = cameraPoints [cam].transform.position;
			Camera.main.transform.rotation = cameraPoints [cam].transform.rotation;
			if (speed != 0f) {
				Vector3 targetDir = points [START_POINT].transform.position - train.transform.position;
				// Turns at most 0.25 radians per second toward the target, so curves are taken
				// gradually rather than snapped.
				float step = Time.deltaTime * 0.25f;
				Vector3 newDir = Vector3.RotateTowards (train.transform.forward, targetDir, step, 0.0f);
				train.transform.rotation = Quaternion.LookRotation (newDir);

				Vector3 targetVagonDir = pointsVagons[VAGON_POINT].transform.position - vagon.transform.position;
				float stepVagon = Time.deltaTime * 0.25f;
				Vector3 newDirVagon = Vector3.RotateTowards (vagon.transform.forward, targetVagonDir, stepVagon, 0.0f);
				vagon.transform.rotation = Quaternion.LookRotation (newDirVagon);
			}





			// Escape opens the pause panel.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				BackToSelectLevel ();
			}
		}
	}

	/// <summary>
	/// Returns the start index of the nearest danger zone strictly ahead of START_POINT, or -1 if
	/// there is none, and stores its list position in dangerZone. For example, START_POINT 10 with
	/// starts 8, 14 and 30 returns 14. A zone whose start equals START_POINT is not found.
	/// </summary>
	private int FindNearPoint(){
		int pos = -1;
		int dif = -1;
		for (int i = 0; i < startDangerList.Count; i++) {
			int cur = startDangerList [i] - START_POINT;
			if (cur > 0) {
				if (dif == -1 || dif > cur) {
					dif = cur;
					pos = startDangerList [i];
					dangerZone = i;
				}
			}
		}
		return pos;
	}

	/// <summary>
	/// Formats seconds as mm:ss with two-digit padding: 75 gives 01:15, and 600 gives 10:00.
	/// </summary>
	private string FormatTime(int s){
		int seconds = s % 60;
		int minutes = s / 60;
		return (minutes > 9 ? "" + minutes : "0" + minutes) + ":" + (seconds > 9 ? "" + seconds : "0" + seconds);
	}

	/// <summary>
	/// Freezes the game and hides the HUD and controls behind the pause panel; BackToGame reverses
	/// it.
	/// </summary>
	public void BackToSelectLevel(){
		if (warning == true)
			WarningText.SetActive (false);
		PAUSED = true;
		Time.timeScale = 0f;
		PausePanel.SetActive (true);
		MenuButton.SetActive (false);
		TutorialButton.SetActive (false);
		CameraButton.SetActive (false);
		ClaksonButton.SetActive (false);
		SpeedText.SetActive (false);
		SpeedImage.SetActive (false);
		CheckPointImage.SetActive (false);
		TimeImage.SetActive (false);
		GasButton.SetActive (false);
		BreakButton.SetActive (false);
	}

	/// <summary>
	/// Works like the pause but shows the tutorial panel; CloseTutorial reverses it.
	/// </summary>
	public void OpenTutorial(){
		if (warning == true)
			WarningText.SetActive (false);
		PAUSED = true;
		Time.timeScale = 0f;
		TutorialButton.SetActive (false);
		TutorialPanel.SetActive (true);
		PausePanel.SetActive (false);
		MenuButton.SetActive (false);
		CameraButton.SetActive (false);
		ClaksonButton.SetActive (false);
		SpeedText.SetActive (false);
		SpeedImage.SetActive (false);
		CheckPointImage.SetActive (false);
		TimeImage.SetActive (false);
		GasButton.SetActive (false);
		BreakButton.SetActive (false);
	}

	/// <summary>
	/// Restores the HUD and shows the warning again if a zone warning was active.
	/// </summary>
	public void CloseTutorial(){
		if (warning == true)
			WarningText.SetActive (true);
		PAUSED = false;
		Time.timeScale = 1f;
		TutorialButton.SetActive (true);
		TutorialPanel.SetActive (false);
		PausePanel.SetActive (false);
		MenuButton.SetActive (true);
		CameraButton.SetActive (true);
		ClaksonButton.SetActive (true);
		SpeedText.SetActive (true);
		SpeedImage.SetActive (true);
		CheckPointImage.SetActive (true);
		TimeImage.SetActive (true);
		GasButton.SetActive (true);
		BreakButton.SetActive (true);
	}

	public void BackToGame(){
		if (warning == true)
			WarningText.SetActive (true);
		PAUSED = false;
		Time.timeScale = 1f;
		PausePanel.SetActive (false);
		MenuButton.SetActive (true);
		CameraButton.SetActive (true);
		ClaksonButton.SetActive (true);
		SpeedText.SetActive (true);
		TutorialButton.SetActive (true);
		SpeedImage.SetActive (true);
		CheckPointImage.SetActive (true);
		TimeImage.SetActive (true);
		GasButton.SetActive (true);
		BreakButton.SetActive (true);
	}

	/// <summary>
	/// Builds the track along z: a start map at -50, then random maps every 100 units, the last
	/// fixed to prefab 1 with the finish point. For each map point it creates matching train and
	/// vagon trigger points shifted by the map's offset, and records checkpoints, times and danger
	/// zones by their running index.
	/// </summary>
	private void CreateLocations(){
		points = new List<GameObject>();
		pointsVagons = new List<GameObject>();
		dangerousPoints = new List<GameObject>();
		dangerousMaps = new List<int>();
		int start = -1;
		int end = -1;
		checkpointsList = new List<int>();
		secondsList = new List<int>();
		startDangerList = new List<int>();
		endDangerList = new List<int>();
		float curLevelLength = levelsLength [level - 1];

		// The start map is always prefab 1.
		Instantiate (mapPrefabs [1], new Vector3 (0, 0, -50), mapPrefabs [1].transform.rotation);
		int size = mapPrefabs [1].GetComponent<MapScript> ().points.Length;
		// First time limit: for example, prefab 1 at level 3 gives 60 - 10 = 50.
		secondsList.Add (mapsTime [1] - ((level - 1) * 5));
		seconds += secondsList [0];
		int index = 0;
		for (int i = 0; i < size; i++) {
			Vector3 pos = mapPrefabs [1].GetComponent<MapScript> ().points [i].transform.position;
			GameObject point = new GameObject ();
			point.name = "p" + index;
			point.tag = "point";
			point.AddComponent<BoxCollider> ();
			// Shifted by the map's z offset so the copies sit on the placed map.
			point.transform.position = new Vector3 (pos.x, pos.y, pos.z - 50);
			point.GetComponent<BoxCollider> ().size = new Vector3 (0.05f, 0.05f, 0.05f);
			point.GetComponent<BoxCollider> ().isTrigger = true;
			points.Add (point);

			GameObject pointVagon = new GameObject ();
			pointVagon.name = "pv" + index;
			pointVagon.tag = "vagon_point";
			pointVagon.AddComponent<BoxCollider> ();
			pointVagon.transform.position = new Vector3 (pos.x, pos.y, pos.z - 50);
			pointVagon.GetComponent<BoxCollider> ().size = new Vector3 (0.05f, 0.05f, 0.05f);
			pointVagon.GetComponent<BoxCollider> ().isTrigger = true;
			pointsVagons.Add (pointVagon);
			mapPrefabs [1].GetComponent<MapScript> ().points [i].GetComponent<BoxCollider> ().enabled = false;
			index++;
		}
		// Needs the points created above: both indices take the point after the nearest one ahead
		// of the train.
		START_POINT = GetStartPoint ();
		VAGON_POINT = GetStartVagonPoint ();

		int mapNumber = 1;
		// Level 1 runs at 300, 200, 100 and 0; multiples of 100 subtract exactly in float, so the
		// == 0f check does hit on the last pass.
		for (; curLevelLength >= 0f; curLevelLength -= 100f) {
			start = -1;
			end = -1;
			// Random.Range with ints excludes 5, giving 0 to 4; index 1 is swapped for 0 or 2, so
			// only the start and final maps use prefab 1.
			int prefabIndex = Random.Range (0, 5);
			if (prefabIndex == 1) {
				prefabIndex = (Random.Range (0, 100) % 2 == 1) ? 0 : 2;
			}
			if (curLevelLength == 0f) {
				prefabIndex = 1;
			}

			// Prefabs 1 and 3 lose 5 seconds per level, the others 10: prefab 0 at level 3 gives
			// 100 - 20 = 80.
			if (prefabIndex == 1 || prefabIndex == 3) {
				secondsList.Add (mapsTime [prefabIndex] - ((level - 1) * 5));
			} else {
				secondsList.Add (mapsTime [prefabIndex] - ((level - 1) * 10));
			}

			Instantiate (mapPrefabs [prefabIndex], new Vector3 (0, 0, -50 + 100 * mapNumber), mapPrefabs [prefabIndex].transform.rotation);
			size = mapPrefabs [prefabIndex].GetComponent<MapScript> ().points.Length;
			for (int i = 0; i < size; i++) {
				// The first point of each added map is its checkpoint.
				if (i == 0) {
					checkpointsList.Add (index);
				}

				Vector3 pos = mapPrefabs [prefabIndex].GetComponent<MapScript> ().points [i].transform.position;
				GameObject point = new GameObject ();
				point.name = "p" + index;
				point.tag = "point";
				point.AddComponent<BoxCollider> ();
				point.transform.position = new Vector3 (pos.x, pos.y, pos.z - 50 + 100 * mapNumber);
				point.GetComponent<BoxCollider> ().size = new Vector3 (0.05f, 0.05f, 0.05f);
				point.GetComponent<BoxCollider> ().isTrigger = true;
				points.Add (point);

				// On the final map, point 5 also becomes a checkpoint and holds the finish
				// trigger, so that map needs at least 6 points.
				if (curLevelLength == 0f && prefabIndex == 1 && i == 5) {
					checkpointsList.Add (index);
					Instantiate (FinishPoint, point.transform.position, FinishPoint.transform.rotation);
				}

				GameObject pointVagon = new GameObject ();
				pointVagon.name = "pv" + index;
				pointVagon.tag = "vagon_point";
				pointVagon.AddComponent<BoxCollider> ();
				pointVagon.transform.position = new Vector3 (pos.x, pos.y, pos.z - 50 + 100 * mapNumber);
				pointVagon.GetComponent<BoxCollider> ().size = new Vector3 (0.05f, 0.05f, 0.05f);
				pointVagon.GetComponent<BoxCollider> ().isTrigger = true;
				pointsVagons.Add (pointVagon);
				// Consecutive danger points form one zone: the first records a start, and the
				// first safe point after them closes the zone at index - 1.
				if (FindPointInDangerous (mapPrefabs [prefabIndex], i) == true) {
					if (start == -1) {
						start = index;
						startDangerList.Add (start);
						print ("start = " + start);
					}
					dangerousPoints.Add (point);
					dangerousMaps.Add (prefabIndex);
				} else {
					// A zone ends at the point just before the first safe one.
					if (start != -1) {
						end = index - 1;
						endDangerList.Add (end);
						print ("end = " + end);
						start = -1;
						end = -1;
					}
				}

				mapPrefabs [prefabIndex].GetComponent<MapScript> ().points [i].GetComponent<BoxCollider> ().enabled = false;
				index++;
			}
			// A zone that runs to the end of its map ends at its last point.
			if (start != -1) {
				endDangerList.Add (index - 1);
			}
			mapNumber++;
		}
		// The end piece sits one map past the last generated map.
		Instantiate (FinishPrefab, new Vector3 (0, 0, -50 + 100 * mapNumber), FinishPrefab.transform.rotation);
	}

	/// <summary>
	/// True when the point index is one of the checkpoints.
	/// </summary>
	private bool FindCheckpointInList(int point){
		foreach (int p in checkpointsList) {
			if (p == point) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tests whether the map's point at current is one of the objects listed in dangerRegion,
	/// comparing references, not positions.
	/// </summary>
	private bool FindPointInDangerous(GameObject map, int current){
		GameObject pnt = map.GetComponent<MapScript>().points[current];
		int size = map.GetComponent<MapScript> ().dangerRegion.Length;
		for (int i = 0; i < size; i++) {
			if (pnt == map.GetComponent<MapScript>().dangerRegion[i]) {
				return true;
			}
		}
		return false;
	}

	private int FindDangerousInList(List<GameObject> dangerPoints, GameObject pnt, GameObject current){
		int index = -1;
		int size = points.Count;
		for (int i = 0; i < size; i++) {
			if (pnt.transform.position == dangerPoints [i].transform.position) {
				int startDanger = i;
				int endDanger = -1; 
				for (int j = 0; j < size; j++) {
					if (current.transform.position == points [i].transform.position) {
						endDanger = j;
					}
				}
				if (endDanger - startDanger <= 10 && endDanger - startDanger >= 0) {
					return index;
				} else {
					return -1;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Finds the nearest point with a z greater than the train's and returns the index after it;
	/// with no point ahead, it returns 1.
	/// </summary>
	private int GetStartPoint(){
		int nearest = 0;
		int size = points.Count;
		float minDistance = float.PositiveInfinity;
		for (int i = 0; i < size; i++) {
			float distance = Vector3.Distance (train.transform.position, points [i].transform.position);
			if (distance < minDistance) {
				if (points [i].transform.position.z > train.transform.position.z) {
					minDistance = distance;
					nearest = i;
				}
			}
		}
		nearest++;
		return nearest;
	}

	/// <summary>
	/// The same search over pointsVagons, still measured from the train.
	/// </summary>
	private int GetStartVagonPoint(){
		int nearest = 0;
		int size = pointsVagons.Count;
		float minDistance = float.PositiveInfinity;
		for (int i = 0; i < size; i++) {
			float distance = Vector3.Distance (train.transform.position, pointsVagons [i].transform.position);
			if (distance < minDistance) {
				if (pointsVagons [i].transform.position.z > train.transform.position.z) {
					minDistance = distance;
					nearest = i;
				}
			}
		}
		nearest++;
		return nearest;
	}

	public void SetForwardTrue(){
		forward = true;
	}

	public void SetForwardFalse(){
		forward = false;
	}

	public void SetBackwardTrue(){
		backward = true;
	}

	public void SetBackwardFalse(){
		backward = false;
	}

	/// <summary>
	/// Cycles through cameraPoints, wrapping back to 0.
	/// </summary>
	public void SetCameraPosition(){
		cam++;
		if(cam > cameraPoints.Length - 1)
			cam = 0;
		if (cam == 1) {
			cabina.SetActive (true);
		} else {
			cabina.SetActive (false);
		}
		if (cam == 2) {
			Camera.main.fieldOfView = 45f;
		}else {
			Camera.main.fieldOfView = 60f;
		}
	}

	/// <summary>
	/// Stores the level so Start reloads it, and flags the restart for MenuScript.
	/// </summary>
	public void RestartLevel(){
		PlayerPrefs.SetInt ("restarted", 1);
		PlayerPrefs.SetInt ("level", level);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void GoToMenuLevel(){
		Application.LoadLevel ("select_level");
	}

	public void NextLevel(){
		// Level 5 is the last; after it, the level select opens.
		if (level < 5) {
			level++;
			PlayerPrefs.SetInt ("level", level);
			PlayerPrefs.Save ();
			Application.LoadLevel ("game");
		} else {
			Application.LoadLevel ("select_level");
		}
	}

	/// <summary>
	/// Plays the beep for 9 seconds; the flag stops SetBeep from restarting it in the meantime.
	/// </summary>
	private IEnumerator StartBeep()
	{
		START_TRAIN_BEEP = true;
		beepClip.Play();
		yield return new WaitForSeconds (9f);
		beepClip.Stop();
		START_TRAIN_BEEP = false;
	}

	public void SetBeep(){
		if (START_TRAIN_BEEP == false) {
			StartCoroutine (StartBeep ());
		}
	}
}
