/*
 * Writes and reads two space-separated text files. obdata.txt has a world header line, then a
 * player line, then one line per block change. npcdata.txt has one line per standalone object.
 * SaveData writes under the given path, while Start and LoadData always look in
 * Application.persistentDataPath, so a save is only found again when that folder is passed.
 * ReadBlocksFromArray and ReadNPCsFromArray are also used by Structures to load bundled data in
 * the same format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Saves : MonoBehaviour {

	public GameObject[] load_buttons;

	// Use this for initialization
	void Start () {

		// Load buttons depend only on obdata.txt; npcdata.txt is not checked.
		if(File.Exists(Application.persistentDataPath + "/obdata.txt")) 
		{
			foreach (var item in load_buttons) {
				item.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
		}
		else
		{
			foreach (var item in load_buttons) {
				item.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SaveData(string path){

		Transform pl = GameCore.instance.player.transform; 
		
		//Pre-processing
		List<string> lines = new List<string>();

		// Header: seed, flat-center flag as 1 or 0, flat-center height, flat-center size.
		lines.Add (GameCore.instance.seed + " " + (GameCore.instance.flat_center ? "1" : "0") + " " + GameCore.instance.flat_center_height + " " + GameCore.instance.flat_center_size );
		
		// Player line holds 11 values: position x y z, then the camera and character target
		// rotations as quaternion x y z w.
		lines.Add (""+pl.position.x +" "+ pl.position.y +" "+ pl.position.z + " " +
		           pl.gameObject.GetComponent<FPController>().m_CameraTargetRot.x + " "+
		           pl.gameObject.GetComponent<FPController>().m_CameraTargetRot.y + " "+
		           pl.gameObject.GetComponent<FPController>().m_CameraTargetRot.z + " "+
		           pl.gameObject.GetComponent<FPController>().m_CameraTargetRot.w + " "+
		           pl.gameObject.GetComponent<FPController>().m_CharacterTargetRot.x + " "+
		           pl.gameObject.GetComponent<FPController>().m_CharacterTargetRot.y + " "+
		           pl.gameObject.GetComponent<FPController>().m_CharacterTargetRot.z + " "+
		           pl.gameObject.GetComponent<FPController>().m_CharacterTargetRot.w  
		           );
		// Each change line holds 7 values: local position x y z, chunk x and y, block and
		// rotation.
		foreach (Change change in FindObjectOfType<AddDelCubes>().changes) {
			string line = string.Empty;
			line += change.pos.x;
			line += " ";
			line += change.pos.y;
			line += " ";
			line += change.pos.z;
			line += " ";
			line += change.chunk.x;
			line += " ";
			line += change.chunk.y;
			line += " ";
			line += change.block;
			line += " ";
			line += change.rot;
			
			lines.Add (line);

		}
		
		// The object file is written next whether or not this write succeeded.
		try { File.WriteAllLines(path + "/obdata.txt", lines.ToArray());
			GameCore.instance.ShowMessage("world data saved");

			foreach (var item in load_buttons) {
				item.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}

		} catch {
			Debug.Log ("write data error");
			GameCore.instance.ShowMessage("write data error");
		}
		

		
		//objects
			List<string> lines2 = new List<string>();
			
			// Each object line holds its prefab number, position and Euler angles. Loading
			// rebuilds the rotation with Quaternion.Euler from those angles.
			foreach (StandaloneObject ob in FindObjectsOfType<StandaloneObject>()) {
				string line = string.Empty;
				line += ob.gameObject.GetComponent<StandaloneObject>().block_index;
				line += " ";
				line += ob.gameObject.transform.position.x;
				line += " ";
				line += ob.gameObject.transform.position.y;
				line += " ";
				line += ob.gameObject.transform.position.z;
				line += " ";
				line += ob.gameObject.transform.rotation.eulerAngles.x;
				line += " ";
				line += ob.gameObject.transform.rotation.eulerAngles.y;
				line += " ";
				line += ob.gameObject.transform.rotation.eulerAngles.z;
				lines2.Add (line);

			}
			
			try { File.WriteAllLines(path+"/npcdata.txt", lines2.ToArray());
				
			} catch {
				Debug.Log ("write characters error");
				GameCore.instance.ShowMessage("write characters error");
			}



	}

	public void LoadData(){	//reads data from files on device
		
			// One catch covers both reading and parsing, so a bad line stops the load partway and
			// keeps the changes already added.
			try { string[] lines = File.ReadAllLines(Application.persistentDataPath+"/obdata.txt");
				Debug.Log ("Data read: " + (lines.Length - 1));
				ReadBlocksFromArray(lines);
			} catch {Debug.Log ("load error"); GameCore.instance.ShowMessage("load error");}
			
			//load objects
			try { string[] lines = File.ReadAllLines(Application.persistentDataPath+"/npcdata.txt"); 
				Debug.Log ("Objects read: " + (lines.Length ));
				// Objects are loaded after blocks, and still only if their file reads and parses.
				ReadNPCsFromArray (lines);
			} catch {Debug.Log ("objects load error"); GameCore.instance.ShowMessage("objects load error");}
		

	}

	public void ReadBlocksFromArray(string[] lines){
		
		int ii = 0;
		foreach (string line in lines) {
			
			string[] items = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);	
			
			if(ii == 0){
				GameCore.instance.seed = int.Parse (items[0]);
				// A header holding only the seed keeps the current flat-center settings.
				if(items.Length > 1){
					GameCore.instance.flat_center = int.Parse (items[1]) == 1;
					GameCore.instance.flat_center_height = int.Parse (items[2]);
					GameCore.instance.flat_center_size = int.Parse (items[3]);
				}
			}
			
			if(ii == 1){
				// Height is raised by 2 on load. A saved y of 10 restores the player at 12.
				GameCore.instance.player.transform.position = new Vector3(float.Parse(items[0]) , float.Parse(items[1])+2f , float.Parse(items[2])); 
				GameCore.instance.player.GetComponent<FPController>().m_CameraTargetRot = new Quaternion(float.Parse(items[3]) , float.Parse(items[4]) , float.Parse(items[5]) , float.Parse(items[6])); 
				GameCore.instance.player.GetComponent<FPController>().m_CharacterTargetRot = new Quaternion(float.Parse(items[7]) , float.Parse(items[8]) , float.Parse(items[9]) , float.Parse(items[10])); 
			}
			
			
			if(ii > 1){
				// Changes go to the AddDelCubes on this object. byte.Parse throws for block or
				// rotation values above 255.
				GetComponent<AddDelCubes>().changes.Add
					(
						new Change
						(new Vector3(float.Parse (items[0]) , float.Parse (items[1]) , float.Parse(items[2])), 
						 new Vector2(float.Parse (items[3]) , float.Parse(items[4])),
						 byte.Parse (items[5]),
						 byte.Parse(items[6]))
						);
			} 		
			ii++;		
			
		}
		
		
		
	}

	public void ReadNPCsFromArray(string[] lines){
		
		foreach (string line in lines) {
			
			string[] items = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
			// Passing false keeps the saved position and rotation as they are. Spawn still applies
			// the object limit and skips numbers that match no prefab.
			ObjectManager.instance.Spawn ( int.Parse(items[0]) , new Vector3 (float.Parse (items[1]) , float.Parse (items[2]) , float.Parse (items[3])) , 
			                              Quaternion.Euler (float.Parse (items[4]) , float.Parse (items[5]) , float.Parse (items[6]) ), false);
		}
		
	}

}
