using UnityEngine;

/// <summary>
/// Moves the wagon's target forward as it passes its own points.
/// </summary>
public class Vagon : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider coll){
		if (coll.gameObject.tag == "vagon_point") {
			coll.gameObject.GetComponent<BoxCollider> ().enabled = false;
			coll.gameObject.GetComponent<BoxCollider> ().isTrigger = false;
			GameScript.VAGON_POINT += 1;
			Destroy (coll.gameObject);
		}
	}
}
