using UnityEngine;

/// <summary>
/// Map prefab data: ordered track points and the subset marked as a danger zone.
/// </summary>
public class MapScript : MonoBehaviour {

	public GameObject[] points;
	public GameObject[] dangerRegion;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
