/*
 * Applies the saved shadow preference when the scene starts and flips it on request, storing 0 for
 * no shadows and 1 for hard shadows. A missing key counts as 0. A stored value other than 0 or 1
 * leaves the light as set in the scene.
 */
using UnityEngine;

public class Options : MonoBehaviour {

	public Light light;
	public GameObject button_lights;

	// Use this for initialization
	void Start () {

		int setting = PlayerPrefs.HasKey ("shadows") ? PlayerPrefs.GetInt("shadows") : 0;

		if (setting == 0) {
			light.shadows = LightShadows.None;
			// The button text is swapped only in the off case.
			button_lights.GetComponent<SteeringButtonToggleText>().Swap();
		}
		
		if (setting == 1) {
			light.shadows = LightShadows.Hard;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void ToggleShadows(){

		if (light.shadows != LightShadows.None) {
						light.shadows = LightShadows.None;
			PlayerPrefs.SetInt("shadows",0);
				} else {
			light.shadows = LightShadows.Hard;
			PlayerPrefs.SetInt("shadows",1);
				}
	}
}
