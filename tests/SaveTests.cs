/*
 * Covers saving and loading. PlayAndEdit builds a known world by adding block 7 at the aimed cell
 * and spawning one crate. Saves writes obdata.txt and npcdata.txt into the Game's folder; loading
 * is tested in a new Game started on that folder after Host.Quit. obdata.txt has a first line of
 * four values, a second of eleven, then one line per block change, such as 8 31 11 0 0 7 0 for the
 * added block.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests
{
    static Game PlayAndEdit()
    {
        var game = new Game().Play();
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        game.Do("block 7", "click btn_add");
        // The crate's yaw of 90 comes back in its npcdata line as the middle rotation value.
        ObjectManager.instance.Spawn(1, new Vector3(3.5f, 31.5f, 3.5f), Quaternion.Euler(0, 90, 0), false);
        return game;
    }

    [Fact]
    public void SaveWritesTheWorldAndTheObjectsAndEnablesLoading()
    {
        var game = PlayAndEdit();
        game.Do("click btn_save");
        Assert.Equal("world data saved", GameCore.instance.message_text.text);
        string[] world = File.ReadAllLines(Path.Combine(game.dir, "obdata.txt"));
        Assert.Equal(new[] { "100 1 30 2", "8 31 11 0 0 7 0" }, new[] { world[0], world[2] });
        // Only the field count of the second line is checked, since its values depend on the pose
        // at save time.
        Assert.Equal(11, world[1].Split(' ').Length);
        Assert.Equal("1 3.5 31.5 3.5 0 90 0", File.ReadAllText(Path.Combine(game.dir, "npcdata.txt")).Trim());
        Assert.True(Game.Find<Saves>().load_buttons[0].GetComponent<Button>().interactable);
    }

    [Fact]
    public void AFailedWriteGivesItsMessage()
    {
        var game = PlayAndEdit();
        // Writing into a folder that does not exist fails. The console then gets the write error,
        // while the screen gets its own message.
        Game.Find<Saves>().SaveData(Path.Combine(game.dir, "missing"));
        Assert.Contains("write data error", game.Out);
        Assert.Equal("write characters error", GameCore.instance.message_text.text);
    }

    [Fact]
    public void LoadBringsBackTheSettingsThePoseTheChangesAndTheObjects()
    {
        var saved = PlayAndEdit();
        // The seed and flat height are changed before saving, so loading must restore them rather
        // than keep the defaults.
        GameCore.instance.seed = 7;
        GameCore.instance.flat_center_height = 28;
        saved.Look(new Vector3(5.5f, 32, 6.5f), 90, 20);
        saved.Do("click btn_save");
        Host.Quit();

        // launches=2 keeps the rate prompt from covering the start panel on this relaunch, as the
        // StartTests rows show.
        var game = new Game("launches=2", saved.dir);
        Assert.True(Game.Find<Saves>().load_buttons[0].GetComponent<Button>().interactable);
        game.Do("click btn_load");
        Assert.Equal(7, GameCore.instance.seed);
        Assert.Equal(28, GameCore.instance.flat_center_height);
        Assert.True(Vector3.Distance(Game.Player.transform.position, new Vector3(5.5f, 34, 6.5f)) < 0.05f);
        Assert.Equal(90, Game.Player.transform.eulerAngles.y, 2);
        Assert.Equal(20, Game.Find<Camera>().transform.eulerAngles.x, 2);
        // Chunks must stream in before their blocks can be read.
        game.Do("wait 1.5");
        Assert.Equal(7, Game.ChunkAt(0, 0).GetBlocks(8, 31, 11));
        // With flat_center_height 28, the ground top at the flat centre is at y 28 instead of the
        // usual 30.
        Assert.Equal(GameCore.instance.GetBlockIndex("dirt_top"), Game.ChunkAt(0, 0).GetBlocks(3, 28, 3));
        Transform crate = Object.FindObjectOfType<StandaloneObject>().transform;
        Assert.True(crate.position == new Vector3(3.5f, 31.5f, 3.5f));
        Assert.Equal(90, crate.eulerAngles.y, 2);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("seed x")]
    public void AMissingOrBadSaveGivesItsMessage(string world)
    {
        var game = new Game();
        if (world != null) File.WriteAllText(Path.Combine(game.dir, "obdata.txt"), world);
        Game.Find<Saves>().LoadData();
        Assert.Contains("load error", game.Out);
        Assert.Equal("objects load error", GameCore.instance.message_text.text);
    }

    [Fact]
    public void TheStructureJoinsTheWorldAtTheFlatCentre()
    {
        var game = new Game();
        // The structure is chosen on the start panel before playing, and it must leave 96 recorded
        // changes in the world.
        game.Do("click btn_structure");
        game.Play();
        Chunk chunk = Game.ChunkAt(0, 0);
        GameCore core = GameCore.instance;
        Assert.Equal(core.GetBlockIndex("sand"), chunk.GetBlocks(2, 30, 2));
        Assert.Equal(core.GetBlockIndex("trunk"), chunk.GetBlocks(2, 31, 2));
        Assert.Equal(core.GetBlockIndex("window"), chunk.GetBlocks(2, 32, 4));
        Assert.Equal(core.GetBlockIndex("dirt_top"), chunk.GetBlocks(6, 34, 6));
        Assert.Equal(96, AddDelCubes.instance.changes.Count);
    }
}
