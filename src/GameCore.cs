using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the world settings, the block table and the player, and shows messages to the player.
/// </summary>
public class GameCore : MonoBehaviour {

	public static GameCore instance;

	public GameObject player;
	public UnityEngine.UI.Text message_text;

	public int chunk_x_size = 16;
	public int chunk_y_size = 100;
	public int chunk_z_size = 16;

	public float height_scale = 40f;
	public float detail_scale = 40f;
	public int base_y = 10;
	public int seed = 100;

	public bool flat_center = true;
	public int flat_center_height = 30;
	public int flat_center_size = 2;

	public int level_snow = 36;
	public int level_grass = 25;
	public int level_water = 26;

	// Block ids are the positions in this list; 0 is the empty block.
	public static readonly List<string> block_names = new List<string> { "", "dirt", "grass", "dirt_top", "sand", "snow", "water",
		"trunk", "leaves", "leaves_2", "leaves_3", "window", "window_2", "plant_1", "plant_2", "plant_3", "plant_4",
		"chair", "table", "fence", "books" };

	const int ATLAS_SIDE = 16;
	public int uvsize = ATLAS_SIDE;

	// Atlas tiles (u,v) of the faces -z, +z, +y, -y, +x, -x: block n takes tile n on every face.
	public static int[][] uvtables = MakeUVTables();

	void Awake () {
		instance = this;
	}

	static int[][] MakeUVTables () {
		int[][] tables = new int[block_names.Count][];
		for (int i = 0; i < tables.Length; i++) {
			tables[i] = new int[12];
			for (int j = 0; j < 12; j += 2) {
				tables[i][j] = i % ATLAS_SIDE;
				tables[i][j + 1] = i / ATLAS_SIDE;
			}
		}
		return tables;
	}

	public byte GetBlockIndex (string name) {
		return (byte)Mathf.Max(block_names.IndexOf(name), 0);
	}

	public void ShowMessage (string text) {
		message_text.text = text;
	}
}
