/*
 * Checks spawning, facing, pushing, talking, the car and wandering. Each test starts a fresh Game,
 * makes objects through the spawn buttons or ObjectManager.instance.Spawn, and reads the results
 * back from the scene. Spawned picks up the object just made, so nothing else may create a
 * StandaloneObject between a spawn and its check. Poses come from Game.Look, whose 0.1 second wait
 * lets the aimed cell and the shown buttons follow the new view before the next command.
 */
using UnityEngine;
using Xunit;

public class ObjectTests
{
    /// <summary>
    /// Takes the last entry of the found StandaloneObjects as the newest one. With none in the
    /// scene, the index is -1 and the lookup throws.
    /// </summary>
    static GameObject Spawned() { StandaloneObject[] all = Object.FindObjectsOfType<StandaloneObject>(); return all[all.Length - 1].gameObject; }

    [Fact]
    public void ItemsAndNpcsSpawnOnTheAimedCellButNotNearThePlayerNorPastTheLimit()
    {
        var game = new Game().Play();
        game.Look(new Vector3(8.5f, 32, 8), 0, 30);
        game.Do("click btn_crate");
        // The exact expected position pins how the aimed cell maps to world space, so a change to
        // aiming or cell rounding fails here first.
        Assert.True(Spawned().transform.position == new Vector3(9, 31.5f, 12));
        Assert.Equal(1, Spawned().GetComponent<StandaloneObject>().block_index);
        // Turning the view by 60 pixels first makes the villager go to a different cell from the
        // crate, so the count reaches 2.
        game.Do("drag 60 0", "click btn_villager");
        Assert.True(Spawned().GetComponent<StandaloneObject>().npc);
        Assert.Equal(2, ObjectManager.instance.objects_num);
        // At pitch 80 the aimed cell is right by the player, so both spawns are refused and the
        // count stays at 2.
        game.Look(new Vector3(8.5f, 32, 8), 0, 80);
        game.Do("click btn_crate", "click btn_car");
        Assert.Equal(2, ObjectManager.instance.objects_num);
        // With the limit lowered to the current count, a spawn facing the other way (yaw 180) is
        // refused and the limit message is shown.
        ObjectManager.instance.objects_limit = 2;
        game.Look(new Vector3(8.5f, 32, 8), 180, 30);
        game.Do("click btn_crate");
        Assert.Equal(2, Object.FindObjectsOfType<StandaloneObject>().Length);
        Assert.Equal("no more objects allowed", GameCore.instance.message_text.text);
    }

    /// <summary>
    /// Going by these rows, yaw in [315, 45) gives facing 180, [45, 135) gives 90, [135, 225) gives
    /// 0 and [225, 315) gives 270. Each pair of rows sits on either side of one boundary.
    /// </summary>
    [Theory]
    [InlineData(44, 180)]
    [InlineData(46, 90)]
    [InlineData(134, 90)]
    [InlineData(135, 0)]
    [InlineData(224, 0)]
    [InlineData(225, 270)]
    [InlineData(314, 270)]
    [InlineData(315, 180)]
    public void AnItemFacesTheSectorOfThePlayersYaw(float yaw, float facing)
    {
        // Only the player's rotation feeds the facing, so the game is not played and the item is
        // spawned high with identity rotation.
        new Game();
        Game.Player.transform.rotation = Quaternion.Euler(0, yaw, 0);
        ObjectManager.instance.Spawn(1, new Vector3(0, 40, 0), Quaternion.identity, true);
        Assert.Equal(facing, Spawned().transform.eulerAngles.y, 2);
    }

    [Fact]
    public void PushMovesTheAimedPushableObjectAndItsButtonShowsOnlyThen()
    {
        var game = new Game().Play();
        game.Do("drag 0 -60", "click btn_crate", "drag 0 60");
        // Once the view is back level, the crate is no longer aimed at, so the push button hides.
        Assert.False(Game.Shown("btn_push"));
        // The screen after a drag is that of the view the drag left.
        game.Do("drag 28 -35");
        Assert.True(Game.Shown("btn_push"));
        Vector3 before = Spawned().transform.position;
        game.Do("click btn_push", "wait 1");
        // The dot product with the player's forward measures movement along the view. More than
        // 1.5 units in one second means the crate was pushed away from the player.
        Assert.True(Vector3.Dot(Spawned().transform.position - before, Game.Player.transform.forward) > 1.5f);
    }

    [Fact]
    public void TalkSaysOneOfTheSayingsOfTheAimedNpc()
    {
        var game = new Game().Play();
        ObjectManager.instance.Spawn(2, new Vector3(8.5f, 32, 11.5f), Quaternion.identity, false);
        // Marking the NPC as mounted keeps it from wandering off the aimed spot while the buttons
        // are checked.
        Spawned().GetComponent<Wander>().mounted = true;
        game.Look(new Vector3(8.5f, 32, 8), 0, 10);
        Assert.True(Game.Shown("btn_talk"));
        Assert.False(Game.Shown("btn_push"));
        game.Do("click btn_talk");
        // Any of the NPC's sayings passes; which one is shown is not fixed.
        Assert.Contains(GameCore.instance.message_text.text, Spawned().GetComponent<Talk>().sayings);
    }

    [Fact]
    public void GetInTheCarDrivesItAndGetOutLeavesItWithAJump()
    {
        var game = new Game().Play();
        ObjectManager.instance.Spawn(3, new Vector3(8.5f, 32, 11.5f), Quaternion.identity, false);
        GameObject car = Spawned();
        game.Look(new Vector3(8.5f, 32, 8), 0, 10);
        Assert.True(Game.Shown("btn_get_in_car"));
        game.Do("click btn_get_in_car");
        Assert.False(Game.Shown("btn_get_in_car"));
        Assert.True(Game.Shown("btn_get_out_car"));
        // Getting in parents the car to the player, so the offset stays exact while walking.
        Assert.Same(Game.Player.transform, car.transform.parent);
        Vector3 offset = car.transform.position - Game.Player.transform.position;
        game.Do("walk 1 0 1");
        Assert.True(car.transform.position - Game.Player.transform.position == offset);
        // The car starts 3.5 ahead at z 11.5. Walking takes the player from z 8 to about 12, which
        // carries the car to about 15.5, past 14.
        Assert.True(car.transform.position.z > 14);
        game.Do("click btn_get_out_car");
        Assert.Null(car.transform.parent);
        Assert.False(Game.Shown("btn_get_out_car"));
        Assert.False(car.GetComponent<Wander>().mounted);
        float y = Game.Player.transform.position.y;
        game.Do("wait 0.1");
        // Getting out starts a jump, so 0.1 seconds later the player is higher than at the moment
        // of leaving.
        Assert.True(Game.Player.transform.position.y > y);
    }

    [Fact]
    public void NpcsWanderOnTheGroundUnlessMounted()
    {
        var game = new Game().Play();
        ObjectManager.instance.Spawn(2, new Vector3(3.5f, 32, 20.5f), Quaternion.identity, true);
        Transform npc = Spawned().transform;
        game.Do("wait 3");
        // Moving more than a unit in three seconds while staying at ground height 32 and turning
        // away from yaw 0 counts as wandering.
        Assert.True(Vector3.Distance(npc.position, new Vector3(3.5f, 32.1f, 20.5f)) > 1);
        Assert.Equal(32, npc.position.y, 2);
        Assert.NotEqual(0, npc.eulerAngles.y);
        npc.GetComponent<Wander>().mounted = true;
        Vector3 still = npc.position;
        game.Do("wait 1");
        // Once mounted, the NPC must not move at all, so exact equality is used.
        Assert.True(npc.position == still);
    }
}
