/*
 * Seeds default PlayerPrefs when the menu starts, so the other scenes read defined values. After a
 * restart it tries a banner once and clears the flag. Its buttons open the level select or quit.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// GameScript shows the tutorial only when this key exists and is 0.
		if (PlayerPrefs.HasKey ("tutorial") == false) {
			PlayerPrefs.SetInt ("tutorial", 0);
		}
		if (PlayerPrefs.HasKey ("restarted") == false) {
			PlayerPrefs.SetInt ("restarted", 0);
		}
		if (PlayerPrefs.HasKey ("level") == false) {
			PlayerPrefs.SetInt ("level", 1);
		}
		if (PlayerPrefs.HasKey ("scores") == false) {
			PlayerPrefs.SetInt ("scores", 0);
		}
		if (PlayerPrefs.HasKey ("MaxLevel") == false) {
			PlayerPrefs.SetInt ("MaxLevel", 1);
		}
		PlayerPrefs.Save ();
		if (PlayerPrefs.GetInt ("restarted", 0) == 1) {
			OSHookBridge.TryToShowBanner ();
			PlayerPrefs.SetInt ("restarted", 0);
			PlayerPrefs.Save ();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GoToSelectLevel(){
		Application.LoadLevel ("select_level");
	}

	public void ExitFromGame(){
		Application.Quit ();
	}
}
