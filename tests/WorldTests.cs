/*
 * Checks terrain generation, chunk streaming and player movement. Blocks are read with
 * Chunk.GetBlocks in chunk-local coordinates and compared against ids from GetBlockIndex, so the
 * tests hold whatever the block table numbering is. Chunks are named by their world corner, as in
 * "192 0", and are found by that name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static byte Id(string name) => GameCore.instance.GetBlockIndex(name);

    [Fact]
    public void FlatCentreChunkHasGroundAtItsHeightAndFacesOnlyWhereOpen()
    {
        new Game().Play();
        Chunk chunk = Game.ChunkAt(0, 0);
        // The flat centre has its ground top at y 30 and dirt down to y 1, with air above.
        Assert.Equal(Id("dirt_top"), chunk.GetBlocks(5, 30, 5));
        Assert.Equal(Id("dirt"), chunk.GetBlocks(5, 1, 5));
        Assert.Equal(0, chunk.GetBlocks(5, 31, 5));
        Vector3[] vertices = chunk.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Contains(vertices, v => v.y == 31);
        // Inside the chunk, buried blocks have no faces: only the top and the floor under the lowest dirt.
        Assert.All(vertices.Where(v => v.x > 0 && v.x < 16 && v.z > 0 && v.z < 16), v => Assert.True(v.y == 31 || v.y == 1));
    }

    [Fact]
    public void TerrainFollowsHeightsWithSandUnderWaterSnowTreesAndPlants()
    {
        new Game().Play();
        GameCore core = GameCore.instance;
        int sand = 0, snow = 0, trees = 0, plants = 0;
        // Four chunks are made by hand at x 400 to 448, z 400, well away from the flat centre.
        // Host.Frame runs before each one is read.
        for (int cx = 0; cx < 4; cx++)
        {
            var go = Object.Instantiate(Game.Find<ChunkManager>().chunk_prefab, new Vector3(400 + cx * 16, 0, 400), Quaternion.identity);
            Host.Frame();
            Chunk chunk = go.GetComponent<Chunk>();
            int sand_before = sand;
            for (int x = 0; x < 16; x++)
                for (int z = 0; z < 16; z++)
                {
                    // h is the highest ground block in the column. Last throws if a column has no
                    // ground block at all.
                    int h = Enumerable.Range(0, 100).Last(y => chunk.GetBlocks(x, y, z) == Id("dirt") || chunk.GetBlocks(x, y, z) == Id("dirt_top")
                        || chunk.GetBlocks(x, y, z) == Id("sand") || chunk.GetBlocks(x, y, z) == Id("snow"));
                    byte top = chunk.GetBlocks(x, h, z);
                    Assert.Equal(Id("dirt"), chunk.GetBlocks(x, h - 1, z));
                    // The kind of the top block follows level_grass and level_snow. Columns below
                    // level_water must be water from just above the ground up to that level.
                    if (h < core.level_grass) { Assert.Equal(Id("sand"), top); sand++; }
                    else if (h > core.level_snow) { Assert.Equal(Id("snow"), top); snow++; }
                    else Assert.Equal(Id("dirt_top"), top);
                    for (int y = h + 1; y < core.level_water; y++) Assert.Equal(Id("water"), chunk.GetBlocks(x, y, z));
                    if (chunk.GetBlocks(x, h + 1, z) == Id("trunk")) trees++;
                    if (chunk.plant_blocks.Contains(chunk.GetBlocks(x, h + 1, z))) plants++;
                }
            Assert.NotEmpty(chunk.GetComponent<MeshFilter>().mesh.triangles);
            // A chunk that added sand must also have a water mesh.
            if (sand > sand_before) Assert.NotEmpty(chunk.water.GetComponent<MeshFilter>().mesh.vertices);
        }
        // Only the four chunks together must show every feature, and the message reports the
        // counts if they don't.
        Assert.True(sand > 0 && snow > 0 && trees > 0 && plants > 0, $"sand {sand} snow {snow} trees {trees} plants {plants}");
    }

    [Fact]
    public void ChunksSpawnNearestFirstOneAtATimeAndGoWhenFar()
    {
        var game = new Game();
        game.Do("click btn_play", "wait 0.25");
        GameObject[] first = GameObject.FindGameObjectsWithTag("Chunk");
        // Right after play only the nearest chunks exist, with 0 0 first; after 1.5 more seconds
        // the count settles at 13.
        Assert.InRange(first.Length, 1, 3);
        Assert.Equal("0 0", first[0].name);
        game.Do("wait 1.5");
        Assert.Equal(13, GameObject.FindGameObjectsWithTag("Chunk").Length);
        // Moving to x 200 drops chunk 0 0 and streams in chunks around the new spot, keeping the
        // count at 13.
        game.Look(new Vector3(200, 60, 8), 0, 0);
        game.Do("wait 2");
        Assert.Null(GameObject.Find("0 0"));
        Assert.NotNull(GameObject.Find("192 0"));
        Assert.Equal(13, GameObject.FindGameObjectsWithTag("Chunk").Length);
    }

    [Fact]
    public void PlayerWalksOnTheGroundTurnsWithDragsAndJumps()
    {
        var game = new Game().Play();
        Transform player = Game.Player.transform;
        Assert.Equal(32, player.position.y, 2);
        game.Do("walk 1 0 1");
        Assert.Equal(12, player.position.z, 1);
        // A walk with too few arguments throws, and the following wait shows the player did not
        // move.
        Assert.Throws<System.IndexOutOfRangeException>(() => game.Do("walk 1"));
        game.Do("wait 0.5");
        Assert.Equal(12, player.position.z, 1);
        // A drag of 180 pixels turns the yaw by 90 and a drag of 60 pitches the camera by 30, that
        // is 2 pixels per degree; after the turn, walking moves along x.
        game.Do("drag 180 0", "walk 1 0 0.5");
        Assert.Equal(90, player.eulerAngles.y, 1);
        Assert.Equal(10, player.position.x, 1);
        game.Do("drag 0 -60");
        Assert.Equal(30, Game.Find<Camera>().transform.eulerAngles.x, 1);
        // The jump flag is set on the controller directly, with no command.
        Game.Player.GetComponent<FPController>().m_Jump = true;
        game.Do("wait 0.2");
        Assert.True(player.position.y > 32.5f);
        game.Do("wait 2");
        Assert.Equal(32, player.position.y, 2);
    }

    [Fact]
    public void ThePlayerStandsStillWhileTheGameIsPaused()
    {
        var game = new Game().Play();
        Vector3 before = Game.Player.transform.position;
        // btn_rate opens the rate panel, which pauses the game, so the walk and the drag that
        // follow must change nothing.
        game.Do("click btn_rate", "walk 1 0 1", "drag 100 0");
        Assert.True(Vector3.Distance(before, Game.Player.transform.position) < 0.01f);
        Assert.Equal(0, Game.Player.transform.eulerAngles.y);
    }
}
