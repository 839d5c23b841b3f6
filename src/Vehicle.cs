using UnityEngine;

public class Vehicle : MonoBehaviour {

	public Transform drive_position;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GetInCar(){

		GameCore.instance.player.transform.position = drive_position.position;
		GameCore.instance.player.transform.rotation = drive_position.rotation;
		// The vehicle is parented to the player and keeps its world pose, so it then moves with
		// the player.
		gameObject.transform.SetParent(GameCore.instance.player.transform, true);

	}

}
