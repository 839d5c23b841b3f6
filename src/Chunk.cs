/*
 * Generates and renders one square column of voxel terrain. Start reads world settings from
 * GameCore, derives the column's origin from its transform, fills a byte grid from Perlin noise in
 * GenerateChunkData, then calls RebuildMesh. RebuildMesh first replays stored edits through
 * ApplyChanges. It then walks the grid three times to build an opaque mesh that also serves as the
 * collider, a water surface mesh on the water child and a crossed-plane plant mesh on
 * other_transparent. AddQuad is the shared helper that appends corners, atlas UVs and triangles to
 * whatever lists the caller passes, and GetBlocks/SetBlocks treat every cell outside the column as
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour {

    /// <summary>
    /// World position of the column's origin, floored from the transform in Start; it is added to
    /// local x and z when sampling noise, so neighbouring columns sample one continuous noise
    /// field.
    /// </summary>
    private int x_offset;
    private int z_offset;

    /// <summary>
    /// Noise coordinates are divided by detail_scale, so larger values give broader hills, and the
    /// 0..1 noise is multiplied by height_scale to get a column height.
    /// </summary>
    private float height_scale;
    private float detail_scale;

    private float height_scale_trees;
    private float detail_scale_trees;

    /// <summary>
    /// Added to every noise height, raising the whole terrain before it is clamped to 0..size_y-1.
    /// </summary>
    private int base_y;

    /// <summary>
    /// Defaults only: Start replaces size_x and size_z from GameCore before the grid is allocated,
    /// while size_y stays 100.
    /// </summary>
    private int size_x = 25;
    private int size_y = 100;
    private int size_z = 25;

    /// <summary>
    /// Interleaved storage: the block id for cell (x,y,z) lives at [2x,2y,2z] and its rotation at
    /// [2x+1,2y+1,2z+1], which is why every dimension is doubled; the other slots are not read.
    /// </summary>
    private byte[,,] blocks;

    /// <summary>
    /// chunk_xyz is the world origin; chunk_xyz_norm is that origin in column units by integer
    /// division, e.g. origin (-50,0,75) with size 25 gives (-2,0,3). It is used by the flat-centre
    /// test and by ChunkManager's culling.
    /// </summary>
    public Vector3 chunk_xyz;
    public Vector3 chunk_xyz_norm;

    private int seed;

    /// <summary>
    /// Block ids looked up by name once in Start and cast to byte wherever they are compared with
    /// grid contents.
    /// </summary>
    private int BLOCK_OAK_TRUNK, BLOCK_LEAVES, BLOCK_WATER, BLOCK_WINDOW;

    /// <summary>
    /// Ids of the four plant blocks, appended in RebuildMesh before use and only tested with
    /// Contains, so repeated entries do not change any result.
    /// </summary>
    public List<byte> plant_blocks = new List<byte>();

    /// <summary>
    /// Child objects that receive the water surface mesh and the plant mesh; each needs a
    /// MeshFilter.
    /// </summary>
    public GameObject water;

    public GameObject other_transparent;

    /// <summary>
    /// Order matters here: sizes must be set before the grid is allocated, and the grid must be
    /// filled before RebuildMesh reads it.
    /// </summary>
    private void Start() {

        BLOCK_OAK_TRUNK = GameCore.instance.GetBlockIndex("trunk");
        BLOCK_LEAVES = GameCore.instance.GetBlockIndex("leaves");
        BLOCK_WATER = GameCore.instance.GetBlockIndex("water");
        BLOCK_WINDOW = GameCore.instance.GetBlockIndex("window");

        height_scale = GameCore.instance.height_scale;
        detail_scale = GameCore.instance.detail_scale;

        size_x = GameCore.instance.chunk_x_size;
        size_z = GameCore.instance.chunk_z_size;

        x_offset = Mathf.FloorToInt(transform.position.x);
        z_offset = Mathf.FloorToInt(transform.position.z);

        base_y = GameCore.instance.base_y;

        // The name "x z" is what ChunkManager looks up with GameObject.Find to tell whether this
        // column already exists.
        gameObject.name = x_offset.ToString() + " " + z_offset.ToString();

        chunk_xyz.Set(x_offset, 0, z_offset);

        chunk_xyz_norm.Set(x_offset / size_x, 0, z_offset / size_z);

        blocks = new byte[size_x * 2, size_y * 2, size_z * 2];

        seed = GameCore.instance.seed;

        GenerateChunkData();

        RebuildMesh();

    }

    private void Update() {

    }

    /// <summary>
    /// For each (x,z) it samples one height and builds the column: a surface block chosen by
    /// altitude, an optional tree or plant above grass, dirt below, and water over sand up to
    /// level_water.
    /// </summary>
    private void GenerateChunkData() {

        for (int z = 0; z < size_z; z++) {
            for (int x = 0; x < size_x; x++) {

                float tnoise = Mathf.PerlinNoise(
                    (x + x_offset + seed) / detail_scale,
                    (z + z_offset + seed) / detail_scale);

                // The fraction left after flooring doubles as a per-column random value:
                // height_raw 12.003 gives height 12 and fraction 0.003, which places a tree, while
                // 12.057 would place plant_1 instead.
                float height_raw = (tnoise) * height_scale;

                int height = Mathf.FloorToInt(height_raw);

                float tree_plant_raw = height_raw - height;

                // The tree band (0,0.005] and the four plant bands (0.055-0.060, 0.065-0.070,
                // 0.075-0.080, 0.085-0.090) do not overlap, so at most one of them fires for a
                // column.
                bool place_tree = ((tree_plant_raw > 0) && (tree_plant_raw <= 0.005f));

                height += base_y;

                // Columns within flat_center_size column units of the world origin get a fixed
                // height and no tree; the test uses chunk_xyz_norm, so the whole column is
                // flattened or none of it.
                if (GameCore.instance.flat_center && chunk_xyz_norm.magnitude < GameCore.instance.flat_center_size) {
                    height = GameCore.instance.flat_center_height;
                    place_tree = false;
                }

                // The clamp keeps the surface cell inside the grid, since SetBlocks silently drops
                // writes that fall outside it.
                if (height >= size_y) {
                    height = size_y - 1;
                }
                if (height < 0) {
                    height = 0;
                }

                // Surface block by altitude: snow strictly above level_snow, grass from
                // level_grass up to level_snow, and sand below level_grass.
                if (height > GameCore.instance.level_snow) {
                    SetBlocks(x, height, z, GameCore.instance.GetBlockIndex("snow"));
                } else if (height >= GameCore.instance.level_grass) {
                    SetBlocks(x, height, z, GameCore.instance.GetBlockIndex("grass"));
                    if (place_tree) {
                        // Trees near the column edge lose leaves, because SetBlocks ignores cells
                        // outside this column and neighbouring columns never receive them.
                        PlaceTree(x, height, z);
                    }
                    if (tree_plant_raw > 0.055f && tree_plant_raw <= 0.060f) {
                        SetBlocks(x, height + 1, z, GameCore.instance.GetBlockIndex("plant_1"));
                    }
                    if (tree_plant_raw > 0.065f && tree_plant_raw <= 0.070f) {
                        SetBlocks(x, height + 1, z, GameCore.instance.GetBlockIndex("plant_2"));
                    }
                    if (tree_plant_raw > 0.075f && tree_plant_raw <= 0.080f) {
                        SetBlocks(x, height + 1, z, GameCore.instance.GetBlockIndex("plant_3"));
                    }
                    if (tree_plant_raw > 0.085f && tree_plant_raw <= 0.090f) {
                        SetBlocks(x, height + 1, z, GameCore.instance.GetBlockIndex("plant_4"));
                    }
                } else {
                    SetBlocks(x, height, z, GameCore.instance.GetBlockIndex("sand"));
                }

                // At y==0 a grass top becomes dirt_top, so with height above 0 no grass surface
                // survives. For y>=1 the cells from height-1 down to 1 become dirt: height 5 fills
                // cells 4, 3, 2 and 1, and cell 0 keeps its earlier value.
                for (int y = 0; y < height; y++) {
                    if (y == 0 && GetBlocks(x, height - y, z) == GameCore.instance.GetBlockIndex("grass")) {
                        SetBlocks(x, height - y, z, GameCore.instance.GetBlockIndex("dirt_top"));
                    }
                    if (y >= 1) {
                        SetBlocks(x, height - y, z, GameCore.instance.GetBlockIndex("dirt"));
                    }
                }

                // Only sand columns get water, filled from just above the surface through
                // level_water-1; sand at 8 with level_water 11 puts water in cells 9 and 10.
                if (GetBlocks(x, height, z) == GameCore.instance.GetBlockIndex("sand")) {
                    for (int y = (height + 1); y < GameCore.instance.level_water; y++) {
                        SetBlocks(x, y, z, GameCore.instance.GetBlockIndex("water"));
                    }
                }

            }
        }

    }

    /// <summary>
    /// Rebuilds all three meshes from the grid, so it must be called after any SetBlocks or
    /// SetBlocksRot change for that change to show. Because ApplyChanges runs first, every stored
    /// edit is reapplied on each rebuild.
    /// </summary>
    public void RebuildMesh() {

        ApplyChanges();

        int v_count = 0;

        List<Vector3> temp_verts = new List<Vector3>();
        List<Vector2> temp_uvs = new List<Vector2>();
        List<int> temp_trangles = new List<int>();

        // Blocks kept off the culled full-cube path. Air and water are also skipped by the second
        // branch below, so leaves and windows are the ones drawn as six unculled faces.
        List<byte> no_full_block_blocks = new List<byte>();
        no_full_block_blocks.Add(0);
        no_full_block_blocks.Add((byte)BLOCK_WATER);
        no_full_block_blocks.Add((byte)BLOCK_LEAVES);
        no_full_block_blocks.Add((byte)BLOCK_WINDOW);
        no_full_block_blocks.Add(GameCore.instance.GetBlockIndex("window_2"));
        no_full_block_blocks.Add(GameCore.instance.GetBlockIndex("leaves_2"));
        no_full_block_blocks.Add(GameCore.instance.GetBlockIndex("leaves_3"));

        plant_blocks.Add(GameCore.instance.GetBlockIndex("plant_1"));
        plant_blocks.Add(GameCore.instance.GetBlockIndex("plant_2"));
        plant_blocks.Add(GameCore.instance.GetBlockIndex("plant_3"));
        plant_blocks.Add(GameCore.instance.GetBlockIndex("plant_4"));

        // A face of a full block is emitted only when the neighbour on that side holds one of
        // these ids. Out-of-range neighbours read as 0, so faces on the column border are always
        // emitted.
        List<byte> blocks_to_merge = new List<byte>();
        blocks_to_merge.Add(0);             
        blocks_to_merge.Add((byte)BLOCK_WATER);       
        blocks_to_merge.Add((byte)BLOCK_LEAVES);      
        blocks_to_merge.Add((byte)BLOCK_WINDOW);      
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("window_2"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("leaves_2"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("leaves_3"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("plant_1"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("plant_2"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("plant_3"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("plant_4"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("chair"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("table"));
        blocks_to_merge.Add(GameCore.instance.GetBlockIndex("fence"));

        // Blocks drawn from a prefab mesh; their position in this list is the index into
        // SingleBlocks.instance.meshes.
        List<byte> single_cube_blocks = new List<byte>();
        single_cube_blocks.Add(GameCore.instance.GetBlockIndex("chair"));
        single_cube_blocks.Add(GameCore.instance.GetBlockIndex("table"));
        single_cube_blocks.Add(GameCore.instance.GetBlockIndex("fence"));
        single_cube_blocks.Add(GameCore.instance.GetBlockIndex("books"));

        for (int x = 0; x < size_x; x++) {
            for (int z = 0; z < size_z; z++) {
                for (int y = 0; y < size_y; y++) {

                    int cube = GetBlocks(x, y, z);
                    int cube_rot = GetBlocksRot(x, y, z);

                    // Full opaque blocks: every id not named in any of the three lists, except
                    // that air is excluded through no_full_block_blocks.
                    if (no_full_block_blocks.Contains((byte)cube) == false && plant_blocks.Contains((byte)cube) == false && single_cube_blocks.Contains((byte)cube) == false) {

                        // Each uvtable holds six (u,v) atlas tile pairs in the face order used
                        // below: -z, +z, top, bottom, +x, -x.
                        int[] uvtable_block = GameCore.uvtables[cube];

                        // Row cube_rot remaps which tile pair each side face uses, while pairs
                        // 4..7 for top and bottom never move. With rot 1 the -z face takes the -x
                        // tile (10,11), the +z face the +x tile (8,9), the +x face the -z tile
                        // (0,1) and the -x face the +z tile (2,3).
                        int[][] uvtable_rots = new int[][] {
                            new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 },    
                            new int[] { 10, 11, 8, 9, 4, 5, 6, 7, 0, 1, 2, 3 },    
                            new int[] { 2, 3, 0, 1, 4, 5, 6, 7, 10, 11, 8, 9 },    
                            new int[] { 8, 9, 10, 11, 4, 5, 6, 7, 2, 3, 0, 1 }     
                        };

                        // Corners are listed so that AddQuad's winding faces outward; keep the
                        // same pattern when adding faces.
                        if (blocks_to_merge.Contains(GetBlocks(x, y, z - 1))) {
                            AddQuad(
                                new Vector3(x, y, z),
                                new Vector3(x + 1, y, z),
                                new Vector3(x + 1, y + 1, z),
                                new Vector3(x, y + 1, z),
                                uvtable_block[uvtable_rots[cube_rot][0]], uvtable_block[uvtable_rots[cube_rot][1]], v_count, temp_verts, temp_uvs, temp_trangles);
                            // v_count must advance by exactly the four vertices AddQuad appended,
                            // or later triangle indices point at the wrong corners.
                            v_count += 4;
                        }

                        if (blocks_to_merge.Contains(GetBlocks(x, y, z + 1))) {
                            AddQuad(
                                new Vector3(x + 1, y, z + 1),
                                new Vector3(x, y, z + 1),
                                new Vector3(x, y + 1, z + 1),
                                new Vector3(x + 1, y + 1, z + 1),
                                uvtable_block[uvtable_rots[cube_rot][2]], uvtable_block[uvtable_rots[cube_rot][3]], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                        if (blocks_to_merge.Contains(GetBlocks(x, y + 1, z))) {
                            AddQuad(
                                new Vector3(x, y + 1, z),
                                new Vector3(x + 1, y + 1, z),
                                new Vector3(x + 1, y + 1, z + 1),
                                new Vector3(x, y + 1, z + 1),
                                uvtable_block[uvtable_rots[cube_rot][4]], uvtable_block[uvtable_rots[cube_rot][5]], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                        if (blocks_to_merge.Contains(GetBlocks(x, y - 1, z))) {
                            AddQuad(
                                new Vector3(x, y, z + 1),
                                new Vector3(x + 1, y, z + 1),
                                new Vector3(x + 1, y, z),
                                new Vector3(x, y, z),
                                uvtable_block[uvtable_rots[cube_rot][6]], uvtable_block[uvtable_rots[cube_rot][7]], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                        if (blocks_to_merge.Contains(GetBlocks(x + 1, y, z))) {
                            AddQuad(
                                new Vector3(x + 1, y, z),
                                new Vector3(x + 1, y, z + 1),
                                new Vector3(x + 1, y + 1, z + 1),
                                new Vector3(x + 1, y + 1, z),
                                uvtable_block[uvtable_rots[cube_rot][8]], uvtable_block[uvtable_rots[cube_rot][9]], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                        if (blocks_to_merge.Contains(GetBlocks(x - 1, y, z))) {
                            AddQuad(
                                new Vector3(x, y, z + 1),
                                new Vector3(x, y, z),
                                new Vector3(x, y + 1, z),
                                new Vector3(x, y + 1, z + 1),
                                uvtable_block[uvtable_rots[cube_rot][10]],
                            uvtable_block[uvtable_rots[cube_rot][11]], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                    }

                    // Leaves and windows get all six faces with no neighbour culling and no
                    // rotation, using the plain uvtable pairs.
                    if (no_full_block_blocks.Contains((byte)cube) && cube != 0 && cube != BLOCK_WATER && single_cube_blocks.Contains((byte)cube) == false) {

                        int[] uvtable = GameCore.uvtables[cube];

                        AddQuad(
                            new Vector3(x, y, z),
                            new Vector3(x + 1, y, z),
                            new Vector3(x + 1, y + 1, z),
                            new Vector3(x, y + 1, z),
                            uvtable[0], uvtable[1], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x, y, z + 1),
                            new Vector3(x, y + 1, z + 1),
                            new Vector3(x + 1, y + 1, z + 1),
                            uvtable[2], uvtable[3], v_count, temp_verts, temp_uvs, temp_trangles);

                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y + 1, z),
                            new Vector3(x + 1, y + 1, z),
                            new Vector3(x + 1, y + 1, z + 1),
                            new Vector3(x, y + 1, z + 1),
                            uvtable[4], uvtable[5], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y, z + 1),
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x + 1, y, z),
                            new Vector3(x, y, z),
                            uvtable[6], uvtable[7], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 1, y, z),
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x + 1, y + 1, z + 1),
                            new Vector3(x + 1, y + 1, z),
                            uvtable[8], uvtable[9], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y, z + 1),
                            new Vector3(x, y, z),
                            new Vector3(x, y + 1, z),
                            new Vector3(x, y + 1, z + 1),
                            uvtable[10], uvtable[11], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                    }

                    // Prefab vertices are rotated by Euler(-90, rot*90, 0) about the origin,
                    // shifted to the cell centre in x and z, then moved to cell (x,y,z).
                    if (single_cube_blocks.Contains((byte)cube)) {
                      
                        int pref_indx = single_cube_blocks.IndexOf((byte)cube);

                        Mesh m = SingleBlocks.instance.meshes[pref_indx];
                        // new_vcount keeps the base index before the loop below advances v_count
                        // once per copied vertex; each triangle index is offset by it.
                        int new_vcount = v_count;

                        foreach (Vector3 v in m.vertices) {

                            Vector3 pp = RotatePointAroundPivot(v, Vector3.zero, new Vector3(-90, cube_rot * 90, 0));
                            pp += new Vector3(0.5f, 0, 0.5f);

                            temp_verts.Add(pp + new Vector3(x, y, z));
                            v_count += 1;
                        }

                        // One UV per prefab vertex keeps temp_uvs the same length as temp_verts,
                        // which the final Mesh assignment requires.
                        foreach (Vector2 uv in m.uv) {
                            temp_uvs.Add(uv);
                        }

                        foreach (int tri in m.triangles) {
                            temp_trangles.Add(tri + new_vcount);
                        }

                        // A full cell-sized box with atlas tile (0,0) is added around the prefab,
                        // with no culling, so the collider built from this mesh treats the cell as
                        // a solid cube.
                        AddQuad(
                            new Vector3(x, y, z),
                            new Vector3(x + 1, y, z),
                            new Vector3(x + 1, y + 1, z),
                            new Vector3(x, y + 1, z),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x, y, z + 1),
                            new Vector3(x, y + 1, z + 1),
                            new Vector3(x + 1, y + 1, z + 1),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);

                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y + 1, z),
                            new Vector3(x + 1, y + 1, z),
                            new Vector3(x + 1, y + 1, z + 1),
                            new Vector3(x, y + 1, z + 1),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y, z + 1),
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x + 1, y, z),
                            new Vector3(x, y, z),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 1, y, z),
                            new Vector3(x + 1, y, z + 1),
                            new Vector3(x + 1, y + 1, z + 1),
                            new Vector3(x + 1, y + 1, z),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x, y, z + 1),
                            new Vector3(x, y, z),
                            new Vector3(x, y + 1, z),
                            new Vector3(x, y + 1, z + 1),
                            0, 0, v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                    }

                }
            }
        }

        // The old sharedMesh is destroyed before being replaced, and the collider is given the
        // same mesh as the filter.
        Mesh mm = new Mesh();
        mm.name = gameObject.name;
        mm.vertices = temp_verts.ToArray();
        mm.uv = temp_uvs.ToArray();
        mm.triangles = temp_trangles.ToArray();
        mm.RecalculateNormals();
        mm.RecalculateBounds();
        Destroy(GetComponent<MeshFilter>().sharedMesh);
        GetComponent<MeshFilter>().mesh = mm;
        GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().mesh;

        // Lists and counter are reset so the water pass starts its indices at 0.
        v_count = 0;
        temp_verts.Clear();
        temp_uvs.Clear();
        temp_trangles.Clear();

        for (int x = 0; x < size_x; x++) {
            for (int z = 0; z < size_z; z++) {
                for (int y = 0; y < size_y; y++) {

                    int block = GetBlocks(x, y, z);

                    if (block == BLOCK_WATER) {

                        int[] uvtable = GameCore.uvtables[block];

                        // Only the top cell of a water stack gets a surface, drawn 0.9 above the
                        // cell floor; the second quad repeats it with its corners in reverse order
                        // so it is visible from below as well.
                        if (GetBlocks(x, y + 1, z) != BLOCK_WATER) {

                            float offset = 0.9f;

                            AddQuad(
                                new Vector3(x, y + offset, z),
                                new Vector3(x + 1, y + offset, z),
                                new Vector3(x + 1, y + offset, z + 1),
                                new Vector3(x, y + offset, z + 1),
                                uvtable[4], uvtable[5], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;

                            AddQuad(
                                new Vector3(x, y + offset, z),
                                new Vector3(x, y + offset, z + 1),
                                new Vector3(x + 1, y + offset, z + 1),
                                new Vector3(x + 1, y + offset, z),
                                uvtable[4], uvtable[5], v_count, temp_verts, temp_uvs, temp_trangles);
                            v_count += 4;
                        }

                    }

                }
            }
        }

        // The old water mesh is destroyed and cleared even when no new one is built, so a column
        // without water shows none.
        Destroy(water.GetComponent<MeshFilter>().sharedMesh);
        water.GetComponent<MeshFilter>().sharedMesh = null;
        if (v_count > 0) {
            mm = new Mesh();
            mm.name = gameObject.name;
            mm.vertices = temp_verts.ToArray();
            mm.uv = temp_uvs.ToArray();
            mm.triangles = temp_trangles.ToArray();
            mm.RecalculateNormals();
            mm.RecalculateBounds();
            water.GetComponent<MeshFilter>().mesh = mm;
        }

        v_count = 0;
        temp_verts.Clear();
        temp_uvs.Clear();
        temp_trangles.Clear();

        for (int x = 0; x < size_x; x++) {
            for (int z = 0; z < size_z; z++) {
                for (int y = 0; y < size_y; y++) {

                    int block = GetBlocks(x, y, z);

                    // Plants are drawn as two crossed planes through the cell centre, each plane
                    // made of two quads of opposite winding so both sides show.
                    if (block != BLOCK_WATER && plant_blocks.Contains((byte)block) && block != 0) {

                        int[] uvtable = GameCore.uvtables[block];

                        AddQuad(
                            new Vector3(x, y, z + 0.5f),
                            new Vector3(x + 1, y, z + 0.5f),
                            new Vector3(x + 1, y + 1, z + 0.5f),
                            new Vector3(x, y + 1, z + 0.5f),
                            uvtable[0], uvtable[1], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 1, y, z + 0.5f),
                            new Vector3(x, y, z + 0.5f),
                            new Vector3(x, y + 1, z + 0.5f),
                            new Vector3(x + 1, y + 1, z + 0.5f),
                            uvtable[2], uvtable[3], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 0.5f, y, z),
                            new Vector3(x + 0.5f, y, z + 1),
                            new Vector3(x + 0.5f, y + 1, z + 1),
                            new Vector3(x + 0.5f, y + 1, z),
                            uvtable[8], uvtable[9], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                        AddQuad(
                            new Vector3(x + 0.5f, y, z + 1),
                            new Vector3(x + 0.5f, y, z),
                            new Vector3(x + 0.5f, y + 1, z),
                            new Vector3(x + 0.5f, y + 1, z + 1),
                            uvtable[10], uvtable[11], v_count, temp_verts, temp_uvs, temp_trangles);
                        v_count += 4;

                    }

                }
            }
        }

        // As with water, the previous plant mesh is removed first and a new one is assigned only
        // if at least one quad was emitted.
        Destroy(other_transparent.GetComponent<MeshFilter>().sharedMesh);
        other_transparent.GetComponent<MeshFilter>().sharedMesh = null;
        if (v_count > 0) {
            mm = new Mesh();
            mm.name = gameObject.name;
            mm.vertices = temp_verts.ToArray();
            mm.uv = temp_uvs.ToArray();
            mm.triangles = temp_trangles.ToArray();
            mm.RecalculateNormals();
            mm.RecalculateBounds();
            other_transparent.GetComponent<MeshFilter>().mesh = mm;
        }

    }

    /// <summary>
    /// Appends one textured quad: four corners in the given order, UVs for atlas tile (uvx,uvy),
    /// and triangles (0,2,1) and (0,3,2) offset by v_count. Callers pass the vertex count from
    /// before the call and add 4 afterwards.
    /// </summary>
    private void AddQuad(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, int uvx, int uvy, int v_count, List<Vector3> temp_verts, List<Vector2> temp_uvs, List<int> temp_trangles) {

        // GameCore.instance.uvsize is the number of tiles per atlas side; 16 gives a tile width of
        // 0.0625, so tile (3,2) spans u 0.1875-0.25 and v 0.125-0.1875.
        float uvsize = 1.0f / GameCore.instance.uvsize;
        float su = uvx * uvsize;
        float eu = su + uvsize;
        float sv = uvy * uvsize;
        float ev = sv + uvsize;

        temp_verts.Add(v0);
        temp_verts.Add(v1);
        temp_verts.Add(v2);
        temp_verts.Add(v3);

        // Insetting each corner by 0.0005 keeps samples inside the tile, away from neighbouring
        // tiles in the atlas.
        float p = 0.0005f;
        temp_uvs.Add(new Vector2(su + p, sv + p));
        temp_uvs.Add(new Vector2(eu - p, sv + p));
        temp_uvs.Add(new Vector2(eu - p, ev - p));
        temp_uvs.Add(new Vector2(su + p, ev - p));

        temp_trangles.Add(v_count);
        temp_trangles.Add(v_count + 2);
        temp_trangles.Add(v_count + 1);
        temp_trangles.Add(v_count);
        temp_trangles.Add(v_count + 3);
        temp_trangles.Add(v_count + 2);
    }

    /// <summary>
    /// Replays every edit from the first AddDelCubes in the scene whose chunk equals this column's
    /// world origin (x,z). Edits are applied in list order, so a later edit to the same cell wins;
    /// positions are truncated to int and out-of-range ones are dropped by the setters.
    /// </summary>
    public void ApplyChanges() {

        foreach (Change change in FindObjectOfType<AddDelCubes>().changes) {

            if (change.chunk == new Vector2(chunk_xyz.x, chunk_xyz.z)) {
                SetBlocks((int)change.pos.x, (int)change.pos.y, (int)change.pos.z, change.block);
                SetBlocksRot((int)change.pos.x, (int)change.pos.y, (int)change.pos.z, change.rot);
            }

        }

    }

    /// <summary>
    /// Returns 0, which is air, for any cell outside the column; RebuildMesh relies on this to draw
    /// border faces.
    /// </summary>
    public byte GetBlocks(int x, int y, int z) {

        if (x < 0 || y < 0 || z < 0) {
            return 0;
        }
        if (x >= size_x || y >= size_y || z >= size_z) {
            return 0;
        }

        return blocks[x * 2, y * 2, z * 2];
    }

    /// <summary>
    /// Writes outside the column are ignored without error, and the id is truncated to a byte.
    /// </summary>
    public void SetBlocks(int x, int y, int z, int cube) {

        if (x < 0 || y < 0 || z < 0) {
            return;
        }
        if (x >= size_x || y >= size_y || z >= size_z) {
            return;
        }

        blocks[x * 2, y * 2, z * 2] = (byte)cube;

    }

    public byte GetBlocksRot(int x, int y, int z) {
        return blocks[x * 2 + 1, y * 2 + 1, z * 2 + 1];
    }

    public void SetBlocksRot(int x, int y, int z, int rot) {

        if (x < 0 || y < 0 || z < 0) {
            return;
        }
        if (x >= size_x || y >= size_y || z >= size_z) {
            return;
        }

        blocks[x * 2 + 1, y * 2 + 1, z * 2 + 1] = (byte)rot;

    }

    /// <summary>
    /// Steps a cell's rotation 0→1→2→3→0, matching the four rows of uvtable_rots; RebuildMesh must
    /// be called afterwards for the change to show.
    /// </summary>
    public void BlockRotate(int x, int y, int z) {

        if (x < 0 || y < 0 || z < 0) {
            return;
        }
        if (x >= size_x || y >= size_y || z >= size_z) {
            return;
        }

        byte current_rot = blocks[x * 2 + 1, y * 2 + 1, z * 2 + 1];

        current_rot++;

        if (current_rot > 3) {
            current_rot = 0;
        }

        blocks[x * 2 + 1, y * 2 + 1, z * 2 + 1] = current_rot;

    }

    /// <summary>
    /// Builds a tree on surface cell y: trunk at y+1 and y+2, full 3x3 leaf layers at y+3 and y+4,
    /// and one leaf at y+5, 20 blocks in all.
    /// </summary>
    private void PlaceTree(int x, int y, int z) {
        SetBlocks(x, y + 1, z, BLOCK_OAK_TRUNK);
        SetBlocks(x, y + 2, z, BLOCK_OAK_TRUNK);
        SetBlocks(x, y + 3, z, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 3, z, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 3, z, BLOCK_LEAVES);
        SetBlocks(x, y + 3, z + 1, BLOCK_LEAVES);
        SetBlocks(x, y + 3, z - 1, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 3, z + 1, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 3, z + 1, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 3, z - 1, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 3, z - 1, BLOCK_LEAVES);
        SetBlocks(x, y + 4, z, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 4, z, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 4, z, BLOCK_LEAVES);
        SetBlocks(x, y + 4, z + 1, BLOCK_LEAVES);
        SetBlocks(x, y + 4, z - 1, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 4, z + 1, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 4, z + 1, BLOCK_LEAVES);
        SetBlocks(x + 1, y + 4, z - 1, BLOCK_LEAVES);
        SetBlocks(x - 1, y + 4, z - 1, BLOCK_LEAVES);
        SetBlocks(x, y + 5, z, BLOCK_LEAVES);
    }

    /// <summary>
    /// Rotates point about pivot by Euler angles in degrees, using the rotation order of Unity's
    /// Quaternion.Euler.
    /// </summary>
    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

}
