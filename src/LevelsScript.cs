/*
 * Drives the level select screen: it shows the saved score total and unlocks level buttons up to
 * MaxLevel. Each GoToLevel method stores its level for GameScript.Start to read and loads the game
 * scene; Escape returns to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsScript : MonoBehaviour {

	public GameObject[] LevelButtons;
	public GameObject[] LevelButtonsDisabled;

	private int scores = 0;

	private int maxLevel = 1;

	public GameObject ScoresText;

	// Use this for initialization
	void Start () {
		OSHookBridge.TryToShowBanner ();
		scores = PlayerPrefs.GetInt ("scores", 0);
		ScoresText.GetComponent<Text> ().text = scores.ToString ();
		maxLevel = PlayerPrefs.GetInt ("MaxLevel", 1);
		print ("max = " + maxLevel);
		// LevelButtonsDisabled has no entry for level 1, so level i + 1 uses index i - 1. MaxLevel
		// 3 shows buttons for levels 1 to 3 and disabled buttons for levels 4 and 5.
		for (int i = 0; i < 5; i++) {
			if (i < maxLevel) {
				LevelButtons [i].SetActive (true);
				if (i > 0) {
					LevelButtonsDisabled [i - 1].SetActive (false);
				}
			} else {
				LevelButtons [i].SetActive (false);
				if (i > 0) {
					LevelButtonsDisabled [i - 1].SetActive (true);
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			BackToMenu ();
		}
	}

	public void GoToLevel1(){
		PlayerPrefs.SetInt ("level", 1);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void GoToLevel2(){
		PlayerPrefs.SetInt ("level", 2);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void GoToLevel3(){
		PlayerPrefs.SetInt ("level", 3);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void GoToLevel4(){
		PlayerPrefs.SetInt ("level", 4);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void GoToLevel5(){
		PlayerPrefs.SetInt ("level", 5);
		PlayerPrefs.Save ();
		Application.LoadLevel ("game");
	}

	public void BackToMenu(){
		Application.LoadLevel ("menu");
	}
}
