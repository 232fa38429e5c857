/*
 * Drives the world scene through the host's text commands to test two features. The grappling gun
 * is checked through its Grappling() state, the rope's LineRenderer points and where the player
 * ends up. The lava game mode is checked through the monster's shot, the LavaPlatform height, the
 * banner text and the win stored in the Account collection. The helper properties look objects up
 * by name on every access.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GrappleAndLavaTests : GameTest
{
    /// <summary>
    /// The gun component sits on Player, but the rope's LineRenderer sits on the GrapplingGun
    /// object.
    /// </summary>
    static GrapplingGun Gun => Find("Player").GetComponent<GrapplingGun>();
    static LineRenderer Rope => Find("GrapplingGun").GetComponent<LineRenderer>();
    static Vector3 At(string name) => Find(name).transform.position;

    [Fact]
    public void GrapplePullsThePlayerToTheHookAndDrawsTheRope()
    {
        Do("click PlayWorldScene", "mouse 1", "wait 0.2");
        Assert.Equal((false, 0), (Gun.Grappling(), Rope.positionCount));
        var puller = Find("grapplePuller").transform.localRotation;
        Do("key E 0.1");
        Assert.True(Gun.Grappling());
        Assert.Equal(201, Rope.positionCount);
        Assert.NotEqual(puller, Find("grapplePuller").transform.localRotation);
        // Index 100 is the middle of the 201 points; it lies off the straight line between the
        // rope's ends, so the drawn rope is bent.
        Assert.NotEqual(Rope.GetPosition(100), Vector3.Lerp(Rope.GetPosition(0), Rope.GetPosition(200), 0.5f));
        Do("wait 1");
        Assert.False(Gun.Grappling());
        Assert.Equal(0, Rope.positionCount);
        // (0, 1.6, 9.5) is the same point the shotgun test aims at as the crosshair.
        Assert.True(Vector3.Distance(At("Player"), new Vector3(0, 1.6f, 9.5f)) < 1.5f);
    }

    [Fact]
    public void MissPullsNothingAndSpaceBoostsOffTheRope()
    {
        // Aimed 50 up, the grapple reports grappling briefly, then drops and leaves the player at
        // its spawn, (0, 1, 0).
        Do("click PlayWorldScene", "look 0 50", "mouse 1", "wait 0.3");
        Assert.True(Gun.Grappling());
        Do("wait 0.3");
        Assert.False(Gun.Grappling());
        Assert.Equal(new Vector3(0, 1, 0), At("Player"));
        Do("look 0 -45", "mouse 1", "wait 0.3", "key Space");
        Assert.False(Gun.Grappling());
        // The height is taken right after Space, so the rise is measured from where the rope was
        // let go.
        var y = At("Player").y;
        Do("wait 0.3");
        Assert.True(At("Player").y > y + 1);
        // A hit soon after a miss pulls all the way.
        Host.Start();
        // Host.Start above restarts from the lobby, so the chained miss and hit begin at the spawn
        // again.
        Do("click PlayWorldScene", "look 0 50", "mouse 1", "look 0 -50", "mouse 1", "wait 1.5");
        Assert.True(At("Player").z > 8.5f);
    }

    [Fact]
    public void LavaRisesTheMonsterSpitsAndThePlayerLoses()
    {
        Do("click PlayWorldScene", "key Alpha2", "look 14.72 17.855", "key Escape", "click StartGamemode", "wait 0.5", "mouse 0");
        Assert.Null(Find("Bullet(Clone)").GetComponent<CapsuleCollider>());
        var toPlayer = (At("Player") - At("LavaMonster")).normalized;
        Assert.Equal(1, Vector3.Dot(toPlayer, Find("LavaMonster").transform.forward), 2);
        Assert.Equal(45, Find("LavaBall(Clone)").GetComponent<Rigidbody>().velocity.magnitude, 1);
        Do("wait 2");
        // Within two seconds the player has been pushed past z -5.
        Assert.True(At("Player").z < -5);
        Assert.Contains("txtMapPercentage", Do("key Escape", "click StartGamemode", "show"));
        // The pause menu is still open here, and the lava keeps its height while it is open.
        var lava = At("LavaPlatform").y;
        Do("wait 2");
        Assert.Equal(lava, At("LavaPlatform").y);
        Assert.Contains("YOU LOST", Do("key Escape", "wait 10", "show"));
        Assert.Contains("YOU LOST", Do("wait 6", "show"));
        // The result banner stays for at least 16 seconds, then clears; the lava resets to -6 and
        // the monster is switched off, so the mode can be started again.
        Assert.DoesNotContain("txtLavaGM", Do("wait 2", "show"));
        Assert.Equal(-6, At("LavaPlatform").y);
        Assert.False(Find("LavaMonster").activeSelf);
        Assert.Contains("txtLavaGM: Lava", Do("key Escape", "click StartGamemode", "show"));
    }

    [Fact]
    public void LavaDestroysTheBlocksThatFallIntoIt()
    {
        Do("click PlayWorldScene", "key Escape", "click StartGamemode", "mouse 0", "wait 2");
        Assert.Equal(2, Engine.SceneObjects.Count(o => o.name == "Block"));
    }

    [Fact]
    public void DodgingOnTheTowerWinsAndCountsTheWin()
    {
        PlayAsNewPlayer();
        Do("look 45 35.24", "mouse 1", "wait 5", "key W 1", "key Escape", "click StartGamemode", "key W 1");
        // 28 rounds of two seconds back and two seconds forward hold the player on the tower for
        // 112 seconds.
        for (int i = 0; i < 28; i++) Do("key S 2", "key W 2");
        Assert.Contains("txtLavaGM: YOU WON: 100% Resetting (8s)", Do("wait 1", "show"));
        // The win is counted only because PlayAsNewPlayer logged in the one account.
        Assert.Equal(1, Db.Collections["Account"][0]["GMLavaWins"]);
    }
}
