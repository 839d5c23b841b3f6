using UnityEngine;

/// <summary>
/// The builder: in edit mode the mouse aims. Each step places the next aim cube on the aimed cell
/// (aim1, then aim2, nudged by AimCube's keys), and the step after fills the box between them.
/// </summary>
public class MyBuilder : MonoBehaviour {

	public static MyBuilder instance;

	public bool edit_mode = false;
	public int aim_stage = 0;
	public Vector3 aim1;
	public Vector3 aim2;

	public Transform aim_object;
	public Transform aim1_cube;
	public Transform aim2_cube;

	void Awake () {
		instance = this;
	}

	public void ToggleEditMode () {
		edit_mode = !edit_mode;
	}

	public void Step () {
		if (aim_stage == 2) {
			AddDelCubes adc = GetComponent<AddDelCubes>();
			adc.BoxOfCubes(aim1, aim2, adc.current_block);
			aim_stage = 0;
			return;
		}

		aim_stage++;
		// Same cell as AimCube.UpdateAimPos: the cube stands at the cell's centre.
		Vector3 half = new Vector3(0.5f, 0.5f, 0.5f);
		if (aim_stage == 1) {
			aim1_cube.position = aim_object.position;
			aim1 = aim1_cube.position - half;
		} else {
			aim2_cube.position = aim_object.position;
			aim2 = aim2_cube.position - half;
		}
	}
}
