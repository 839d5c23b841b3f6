/*
 * Flips a Text between text_1 and text_2. Any other text becomes text_1.
 */
using UnityEngine;

public class SteeringButtonToggleText : MonoBehaviour {

	public UnityEngine.UI.Text label;
	public string text_1;
	public string text_2;

	public void Swap () {
		label.text = label.text == text_1 ? text_2 : text_1;
	}
}
