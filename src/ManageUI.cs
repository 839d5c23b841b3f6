using UnityEngine;

public class ManageUI : MonoBehaviour {

	// The scene opens with the start panel up, so the game waits until pnl_running comes up.
	public GameObject[] panels;

	void Awake () {
		GlobalVars.gamestate = GlobalVars.GAME_PAUSED;
	}

	/// <summary>
	/// Shows the named panel and hides the others. The game runs while pnl_running is up.
	/// </summary>
	public void SetPanel (string name) {
		foreach (GameObject panel in panels) {
			panel.SetActive(panel.name == name);
		}
		GlobalVars.gamestate = name == "pnl_running" ? GlobalVars.GAME_RUNNING : GlobalVars.GAME_PAUSED;
		SoundManager.Play("click");
	}
}
