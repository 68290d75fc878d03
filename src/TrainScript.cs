/*
 * Handles the train's trigger contacts and reports them to GameScript through its static fields.
 */
using UnityEngine;
using System.Collections;

public class TrainScript : MonoBehaviour {

	private bool takePoint = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider coll){
		// Each path point passed moves the target to the next index and asks GameScript to check
		// for a checkpoint; destroying the point makes it count only once.
		if (coll.gameObject.tag == "point") {
			coll.gameObject.GetComponent<BoxCollider> ().enabled = false;
			coll.gameObject.GetComponent<BoxCollider> ().isTrigger = false;
			GameScript.START_POINT += 1;
			GameScript.NEW_CHECKPOINT = true;
			Destroy (coll.gameObject);
		}
		if (coll.gameObject.tag == "finish_point" && GameScript.FINISHED == false) {
			GameScript.FINISHED = true;
			print ("finished");
		}
		if (coll.gameObject.tag == "crush_point" && GameScript.LOST == false) {
			GameScript.LOST = true;
			print ("lost");
		}
	}

	/// <summary>
	/// Catches finish and crash triggers that the train is already inside.
	/// </summary>
	void OnTriggerStay(Collider coll){
		if (coll.gameObject.tag == "finish_point" && GameScript.FINISHED == false) {
			GameScript.FINISHED = true;
		}
		if (coll.gameObject.tag == "crush_point" && GameScript.LOST == false) {
			GameScript.LOST = true;
		}
	}

	private IEnumerator TakeTrigger()
	{
		takePoint = true;
		yield return new WaitForSeconds (0.05f);
		takePoint = false;
	}

}
