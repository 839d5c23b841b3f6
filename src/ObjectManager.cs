/*
 * Keeps the list of spawnable object prefabs, numbers them in list order in Awake, and clones the
 * prefab whose number matches a request while counting clones against a limit. Saves and
 * Structures rebuild objects through Spawn, so saved data refers to objects by the numbers
 * assigned here, and reordering the list changes what old data spawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour {

	public List<GameObject> standalone_objects;

	public static ObjectManager instance;

	public int objects_limit;
	public int objects_num;

	void Awake(){

		instance = this;

		for (int i = 0; i < standalone_objects.Count; i++) {
			// Numbering starts at 1, so a request for 0 matches no prefab and spawns nothing.
			standalone_objects[i].GetComponent<StandaloneObject>().block_index = i+1;
		}

	}

	// Use this for initialization
	void Start () {


	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool isStandalone(int num){

		foreach (GameObject ob in standalone_objects) {
			if(ob.GetComponent<StandaloneObject>().block_index == num){
				return true;
			}
		}

		return false;

	}

	public void Spawn(int num, Vector3 pos, Quaternion rotation, bool adjust_pos_and_rot){

		foreach (GameObject ob in standalone_objects) {

			if(ob.GetComponent<StandaloneObject>().block_index == num){

				// The limit is checked per call against objects_num, which this class only
				// increments. Once it is reached, every Spawn shows the message and creates
				// nothing.
				if(objects_num < objects_limit){
				GameObject new_ob = Instantiate(ob, pos, rotation);

				if(adjust_pos_and_rot){
					if(new_ob.GetComponent<StandaloneObject>().npc){
						new_ob.transform.rotation = Quaternion.Euler(0f,0f,0f);
						new_ob.transform.position += Vector3.up * 0.1f;
					}
					else{
						// Moving by the mesh's half-size offsets the clone from the hit point. For
						// extents (0.5, 0.5, 0.5) it lands at pos + (0.5, 0.5, 0.5).
						new_ob.transform.position += new_ob.GetComponent<MeshFilter>().sharedMesh.bounds.extents;
						float rot = GameCore.instance.player.transform.rotation.eulerAngles.y;
						// Snaps to whichever of four facings is nearest the player's yaw. Each
						// boundary belongs to the sector above it; 315..45 takes the last branch.
						if(rot >= 45f && rot < 135f){
							new_ob.transform.rotation = Quaternion.Euler(-90f,90f,0f);
						}else if(rot < 315f && rot >= 225f){
							new_ob.transform.rotation = Quaternion.Euler(-90f,-90f,0f);
						}else if(rot >= 135f && rot < 225f){
							new_ob.transform.rotation = Quaternion.Euler(-90f,0f,0f);
						}else{
							new_ob.transform.rotation = Quaternion.Euler(-90f,180f,0f);
						}
					}
					
				}
				objects_num ++;
				}else{
					GameCore.instance.ShowMessage("no more objects allowed");
				}
			
			// Stops at the first prefab with a matching number; later duplicates are never used.
			return;
			}
		 }
	}
}
