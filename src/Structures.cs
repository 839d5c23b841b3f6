/*
 * Adds a prebuilt structure to the world as block changes. AddStructure prefers the voxel export
 * asset and falls back to the changes and objects assets; with neither set it does nothing. The
 * voxel path turns each voxel into chunk-relative coordinates itself. The other path hands its
 * text to Saves, so it uses the save-file format and also overwrites the header and player state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Structures : MonoBehaviour {

	public TextAsset qef_u_data_file;
	public TextAsset changes_data_file;
	public TextAsset npc_data_file;
	private int chunk_size;
	public int x_off, z_off;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void AddStructure(){
		
		if(qef_u_data_file != null){
			AddQubicleStructure();
		}else if(changes_data_file != null){
			AddMyStructure();  
		}
		
	}

	public void AddQubicleStructure(){
		
		chunk_size = GameCore.instance.chunk_x_size;
		
		string[] lines = qef_u_data_file.text.Split(new string[]{"\n"},StringSplitOptions.RemoveEmptyEntries);
		int blocks_num = 0;
		List<string> blocks = new List<string>();
		
		blocks_num = int.Parse (lines[0]);
		
		 for(int i = 0 ; i < lines.Length ; i++){
			string[] l_items = lines[i].Split(new string[]{" "},StringSplitOptions.RemoveEmptyEntries);

			//read colors
			if(blocks_num > 0 && i > 0){
				blocks_num--;
				string block = l_items[0];
				block = block.Remove(block.Length-1);
				blocks.Add(block);
			}
			
		
			//read block arrangement
			if(l_items.Length == 5){
				
				// Structure coordinates are shifted by x_off and z_off, and placed from the
				// flat-center height upward.
				int xx = int.Parse(l_items[0]) + x_off;
				int yy = int.Parse(l_items[1]) + GameCore.instance.flat_center_height;
				int zz = int.Parse(l_items[2]) + z_off;         
				int i_block = int.Parse(l_items[3]);
				
				
				
				//relative position
				int x = Mathf.FloorToInt(xx % GameCore.instance.chunk_x_size); 
				int y = Mathf.FloorToInt(yy); 
				int z = Mathf.FloorToInt(zz % GameCore.instance.chunk_z_size); 
				
				// C# % keeps the sign of xx, so negatives are wrapped here. With chunk size 16 and
				// xx = -3, x becomes 13, and the chunk below starts at -16, which gives -16 + 13 =
				// -3.
				if(x < 0){
					x = GameCore.instance.chunk_x_size + x;
				}
				
				if(z < 0){
					z = GameCore.instance.chunk_z_size + z;
				}
				
				int x_chunk_pos = Mathf.FloorToInt((float)xx / GameCore.instance.chunk_x_size) * GameCore.instance.chunk_x_size; 
				int z_chunk_pos = Mathf.FloorToInt((float)zz / GameCore.instance.chunk_z_size) * GameCore.instance.chunk_z_size; 
				
				Vector3 pos = new Vector3(x,y,z);
				Vector2 chunk = new Vector2(x_chunk_pos,z_chunk_pos);
				
		
				// The fourth field indexes the color list built above. That color name is mapped
				// to a block, with rotation 0.
				GetComponent<AddDelCubes>().changes.Add(new Change(pos, chunk, GameCore.instance.GetBlockIndex(blocks[i_block]), 0));
				
				
				
			}
			
			
		}
		
		
		
	}

	public void AddMyStructure(){

		chunk_size = GameCore.instance.chunk_x_size;
		
		string[] lines = changes_data_file.text.Split(new string[]{"\n"},StringSplitOptions.RemoveEmptyEntries);
		GetComponent<Saves>().ReadBlocksFromArray(lines);

		// npc_data_file must also be set whenever the changes asset is used.
		lines = npc_data_file.text.Split(new string[]{"\n"},StringSplitOptions.RemoveEmptyEntries);
		GetComponent<Saves>().ReadNPCsFromArray(lines);
	}

}
