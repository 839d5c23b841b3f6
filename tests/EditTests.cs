/*
 * Plays whole games and checks block editing: adding, deleting and rotating cubes, the aim cursor,
 * the two-corner builder and box fills. Each test starts a new Game with Play, aims with Look and
 * feeds Do text commands such as "click btn_add" or "key PageUp". It then reads chunks by x and z
 * through Game.ChunkAt, their mesh filters, and the AddDelCubes changes list, which the asserts
 * show keeping one entry per edited cell.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EditTests
{
    static AddDelCubes Adc => AddDelCubes.instance;

    [Fact]
    public void AddCubePutsTheCurrentBlockBeforeTheHitFace()
    {
        var game = new Game().Play();
        // From here the aim falls on ground cell 8,30,11, as the aim cursor test shows, so an add
        // fills the cell above it, 8,31,11.
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        Chunk chunk = Game.ChunkAt(0, 0);
        game.Do("block 6", "click btn_add");
        Assert.NotEmpty(chunk.water.GetComponent<MeshFilter>().mesh.vertices);
        // The ray goes through the water, so the trunk takes its cell: the chunk's last water goes.
        game.Do("block 7", "click btn_add");
        Assert.Equal(7, chunk.GetBlocks(8, 31, 11));
        Assert.Empty(chunk.water.GetComponent<MeshFilter>().mesh?.vertices ?? new Vector3[0]);
        Assert.Equal("8,31,11,0,0,7,0", Assert.Single(Adc.changes).ParseData());
    }

    [Fact]
    public void EditsBelowZeroLandInTheChunkCellWithOneEntryACell()
    {
        var game = new Game().Play();
        // This is sixteen less in x and z than the other tests, so the edit lands at world cell
        // -8,31,-5. That is local 8,31,11 of the chunk at -16,-16 (-8 + 16 = 8, -5 + 16 = 11).
        game.Look(new Vector3(-7.5f, 32, -8), 0, 30);
        game.Do("block 7", "click btn_add", "click btn_rotate", "click btn_delete");
        Chunk chunk = Game.ChunkAt(-16, -16);
        Assert.Equal(0, chunk.GetBlocks(8, 31, 11));
        Assert.Equal(1, chunk.GetBlocksRot(8, 31, 11));
        Change change = Assert.Single(Adc.changes);
        Assert.True(change.pos == new Vector3(8, 31, 11) && change.chunk == new Vector2(-16, -16));
        Assert.Equal(0, change.block);
        Assert.Equal(1, change.rot);
    }

    [Fact]
    public void AddCubeIsRefusedWithinAddDistanceOfThePlayerOutsideTheFirstChunk()
    {
        var game = new Game().Play();
        // Looking down at 80 aims close to the player, so the add is refused and records nothing.
        game.Look(new Vector3(24.5f, 32, 24), 0, 80);
        game.Do("click btn_add");
        Assert.Empty(Adc.changes);
    }

    [Fact]
    public void AddCubeOnAnObjectSpawnsAStandaloneBlockAtTheWorldCell()
    {
        var game = new Game().Play();
        ObjectManager.instance.Spawn(1, new Vector3(24.5f, 31.5f, 26.5f), Quaternion.identity, false);
        game.Look(new Vector3(24.5f, 32, 24), 0, 30);
        game.Do("block 1", "click btn_add");
        Assert.Empty(Adc.changes);
        StandaloneObject[] crates = Object.FindObjectsOfType<StandaloneObject>();
        Assert.Equal(2, crates.Length);
        // The new crate stands one cell nearer the player than the one hit (z 26.5 to 25.5), in
        // front of the face the ray met.
        Assert.True(crates[1].transform.position == new Vector3(24.5f, 31.5f, 25.5f), crates[1].transform.position.ToString());
    }

    [Fact]
    public void DelCubeTakesThePlantStandingOnTheBlockFirst()
    {
        var game = new Game().Play();
        // The clearing loop walks i over the 256 columns of layer 31, with x = i % 16 and z = i /
        // 16; the target column 8,11 is i = 11 × 16 + 8 = 184.
        Chunk chunk = Game.ChunkAt(0, 0);
        // The plant placed below is left the chunk's only one.
        for (int i = 0; i < 256; i++)
            if (chunk.plant_blocks.Contains(chunk.GetBlocks(i % 16, 31, i / 16))) chunk.SetBlocks(i % 16, 31, i / 16, 0);
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        game.Do("block " + GameCore.instance.GetBlockIndex("plant_2"), "click btn_add");
        Assert.NotEmpty(chunk.other_transparent.GetComponent<MeshFilter>().mesh.vertices);
        // The first delete takes the plant at 8,31,11 and leaves the dirt_top under it; the second
        // then removes that ground cell.
        game.Do("click btn_delete");
        Assert.Equal(0, chunk.GetBlocks(8, 31, 11));
        Assert.Empty(chunk.other_transparent.GetComponent<MeshFilter>().mesh?.vertices ?? new Vector3[0]);
        Assert.Equal(GameCore.instance.GetBlockIndex("dirt_top"), chunk.GetBlocks(8, 30, 11));
        game.Do("click btn_delete");
        Assert.Equal(0, chunk.GetBlocks(8, 30, 11));
        Assert.Equal(2, Adc.changes.Count);
    }

    [Fact]
    public void RotateCubeTurnsZeroToThreeAndRoundAndRecordsIt()
    {
        var game = new Game().Play();
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        Chunk chunk = Game.ChunkAt(0, 0);
        // Each click turns ground cell 8,30,11 one step, wrapping from 3 to 0, and the single
        // entry follows.
        foreach (int rot in new[] { 1, 2, 3, 0 })
        {
            game.Do("click btn_rotate");
            Assert.Equal(rot, chunk.GetBlocksRot(8, 30, 11));
            Assert.Equal(rot, Assert.Single(Adc.changes).rot);
        }
    }

    [Fact]
    public void AimCursorMarksTheAimedCellAndInEditModeFollowsTheMouseFiveTimesAsFar()
    {
        var game = new Game().Play();
        Transform aim = Game.Find<AimCursor>().aim_object;
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        Assert.True(aim.position == new Vector3(8.5f, 30.5f, 11.5f));
        game.Look(new Vector3(8.5f, 32, 8), 0, 0);
        game.Do("mouse 640 304");
        Assert.True(aim.position == Vector3.zero);
        game.Do("click btn_edit", "mouse 640 304");
        Assert.InRange(aim.position.z, 26, 30);
        game.Do("block 7", "click btn_add");
        Change change = Assert.Single(Adc.changes);
        // World z 28 lies in chunk 16 as local 12 (16 + 12 = 28), inside the 26 to 30 the cursor
        // showed.
        Assert.True(change.chunk == new Vector2(0, 16) && change.pos == new Vector3(8, 31, 12));
    }

    [Fact]
    public void BuilderPlacesAndNudgesTheCornersThenFillsTheBox()
    {
        var game = new Game().Play();
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        // Starting from aimed cell 8,30,11, PageUp lifts y by one and Keypad6 and Keypad4 step x
        // up and down, netting 9,31,11.
        game.Do("block 7", "click btn_build", "key PageUp", "key Keypad6", "key Keypad4", "key Keypad6");
        Assert.True(MyBuilder.instance.aim1 == new Vector3(9, 31, 11));
        // Two PageUp and one PageDown net y 31, and Keypad8 and Keypad2 step z, netting 8,31,12.
        game.Do("click btn_build", "key PageUp", "key PageUp", "key Keypad8", "key Keypad2", "key Keypad8", "key PageDown");
        Assert.True(MyBuilder.instance.aim2 == new Vector3(8, 31, 12));
        game.Do("click btn_build");
        Assert.Equal(0, MyBuilder.instance.aim_stage);
        Chunk chunk = Game.ChunkAt(0, 0);
        foreach (var (x, z) in new[] { (8, 11), (9, 11), (8, 12), (9, 12) })
            Assert.Equal(7, chunk.GetBlocks(x, 31, z));
        Assert.Equal(4, Adc.changes.Count);
    }

    [Fact]
    public void BoxOfCubesFillsTheInclusiveBoxInAnyCornerOrderAcrossChunks()
    {
        new Game().Play();
        Adc.BoxOfCubes(new Vector3(1, 32, 1), new Vector3(-1, 31, -1), 11);
        // x -1 to 1, y 31 to 32 and z -1 to 1 inclusive give 3 × 2 × 3 = 18 cells, though the
        // first corner given is the high one.
        Assert.Equal(18, Adc.changes.Count);
        Assert.Equal(11, Adc.current_block);
        // Each -1 falls in the chunk at -16 as local 15 (-1 + 16); x 2 lies past the box and stays
        // empty.
        Assert.Equal(11, Game.ChunkAt(-16, -16).GetBlocks(15, 32, 15));
        Assert.Equal(11, Game.ChunkAt(0, -16).GetBlocks(1, 31, 15));
        Assert.Equal(11, Game.ChunkAt(0, 0).GetBlocks(1, 32, 1));
        Assert.Equal(0, Game.ChunkAt(0, 0).GetBlocks(2, 32, 1));
        Assert.True(Game.Find<ChunkManager>().need_refresh);
    }
}
