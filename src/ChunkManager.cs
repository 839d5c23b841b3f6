/*
 * Keeps a square of terrain columns loaded around the player. While the game runs, Update finds
 * the column the player stands in. When that column changes, Update queues missing columns nearest
 * first, trims the queue to a circular radius and destroys tagged columns beyond that radius. The
 * SpawnChunk coroutine, started once in Start, instantiates one queued column every
 * spawn_pace_secs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChunkManager : MonoBehaviour {

    public GameObject player;
    public GameObject chunk_prefab;

    private int chunk_x_size, chunk_z_size;

    public Transform chunks_transform;

    public Vector3 current_chunk;
    public Vector3 previous_chunk;
    public Vector3 current_chunk_norm;

    public bool need_refresh = true;

    public List<Vector3> chunk_spawn_list;

    public int chunk_draw_distance;
    public float spawn_pace_secs;

    private bool keep_spawning = true;

    public int chunks_by_chunks;

    private void Start() {

        chunk_spawn_list = new List<Vector3>();

        chunk_x_size = GameCore.instance.chunk_x_size;
        chunk_z_size = GameCore.instance.chunk_z_size;

        StartCoroutine(SpawnChunk());

    }

    private void Update() {

        if (GlobalVars.gamestate == GlobalVars.GAME_RUNNING) {

            // Flooring snaps to the column origin for negative positions too: x = -3 with size 25
            // gives floor(-0.12) = -1, so the origin is -25.
            int cur_chunk_x = Mathf.FloorToInt(player.transform.position.x / chunk_x_size) * chunk_x_size;
            int cur_chunk_z = Mathf.FloorToInt(player.transform.position.z / chunk_z_size) * chunk_z_size;

            current_chunk.Set(cur_chunk_x, 0, cur_chunk_z);
            // z is also divided by chunk_x_size here, as in the grid offsets below.
            current_chunk_norm = current_chunk / chunk_x_size;

            if (current_chunk != previous_chunk) {
                need_refresh = true;
            }

            if (need_refresh) {

                need_refresh = false;

                chunk_spawn_list.Clear();

                List<Vector3> templist = new List<Vector3>();

                // t columns in each direction: chunks_by_chunks 5 gives t 2 and a 5x5 grid of 25
                // origins.
                int t = ((chunks_by_chunks - 1) / 2);

                for (int x = -t; x <= t; x++) {
                    for (int z = -t; z <= t; z++) {
                        Vector3 t_xyz = new Vector3(x, 0, z);
                        Vector3 current_chunk_xyz = new Vector3(cur_chunk_x, 0, cur_chunk_z);
                        templist.Add(t_xyz * chunk_x_size + current_chunk_xyz);
                    }
                }

                foreach (Vector3 c in templist) {

                    int x = (int)c.x;
                    int z = (int)c.z;

                    string cname = x.ToString() + " " + z.ToString();

                    // The existence test relies on the "x z" name that each Chunk gives itself in
                    // Start.
                    if ((GameObject.Find(cname)) == null) {
                        chunk_spawn_list.Add(c);
                    }

                }

                int draw_dist = ((chunks_by_chunks - 1) / 2);

                chunk_spawn_list.Sort(delegate (Vector3 v1, Vector3 v2) {
                    float d1 = (v1 - current_chunk).sqrMagnitude;
                    float d2 = (v2 - current_chunk).sqrMagnitude;
                    return d1.CompareTo(d2);
                });

                // The queue is sorted by distance, so the first entry beyond the radius ends it,
                // which cuts off the square's corners. With t 2 and size 25 the radius is 50, and
                // offset (2,1) at about 55.9 is dropped.
                int n = 0;
                foreach (Vector3 cc in chunk_spawn_list) {

                    if ((current_chunk - cc).magnitude <= draw_dist * chunk_x_size) {
                        n++;
                    } else {
                        break;
                    }

                }

                chunk_spawn_list.RemoveRange(n, chunk_spawn_list.Count - n);



                GameObject[] ch = GameObject.FindGameObjectsWithTag("Chunk");

                foreach (GameObject go in ch) {

                    // Culling compares positions in column units, using the same radius as the
                    // queue trim.
                    if ((current_chunk_norm - go.GetComponent<Chunk>().chunk_xyz_norm).magnitude > draw_dist) {
                        Destroy(go);
                    }

                }

                previous_chunk = current_chunk;

            }

        }
    }

    private IEnumerator SpawnChunk() {

        while (keep_spawning) {

            if (chunk_spawn_list.Count > 0) {

                int draw_dist = ((chunks_by_chunks - 1) / 2);
                // Distance is checked again at spawn time because the player may have moved; the
                // entry is removed whether or not it was spawned.
                if ((current_chunk - chunk_spawn_list[0]).magnitude <= draw_dist * chunk_x_size) {
                    GameObject go = Instantiate(chunk_prefab, chunk_spawn_list[0], Quaternion.identity);
                    go.transform.SetParent(chunks_transform, true);
                }

                chunk_spawn_list.RemoveAt(0);

                yield return new WaitForSeconds(spawn_pace_secs);
            } else {
                yield return new WaitForSeconds(spawn_pace_secs);
            }

        }

    }

    private void OnApplicationQuit() {
        StopAllCoroutines();
    }

}
