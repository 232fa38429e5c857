/*
 * Tests movement, camera, pause menu, weapons and block breaking in WorldScene, which every test
 * enters in its constructor right after GameTest starts the host. Positions and velocities are
 * read from scene objects found by name, and most numeric checks allow a few decimal places of
 * slack. Tests that need a logged-in player call Host.Start first to get back to the lobby.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    public WorldTests() => Do("click PlayWorldScene");

    static Vector3 At(string name) => Find(name).transform.position;
    static int Count(string name) => Engine.SceneObjects.Count(o => o.name == name);

    [Fact]
    public void WalksJumpsFallsAndLooks()
    {
        Do("key W 0.5");
        // From the spawn at z 0, half a second on W reaches z 6.
        Assert.Equal(6, At("Player").z, 1);
        Do("key Space", "wait 0.3");
        Assert.True(At("Player").y > 2);
        Do("key Space", "wait 2");
        // Two seconds after the second Space the player is back on the ground at height 1.
        Assert.Equal(1, At("Player").y, 2);
        Do("look 45 0", "key W 0.5");
        Assert.Equal(6, At("Player").x, 1);
        Do("look 0 -100");
        // A pitch of -100 ends with the camera looking straight down.
        Assert.Equal(-1, Camera.main.transform.forward.y, 2);
        Assert.Contains("txtMouseS: 400", Do("key Escape", "set sensitivitySlider 400", "show"));
        // The slider value is stored in PlayerPrefs under "Mouse Sensitivity".
        Assert.Equal(400, PlayerPrefs.GetFloat("Mouse Sensitivity"));
        Do("key Escape", "look 1 0");
        Assert.Equal(-0.139f, Find("Player").transform.forward.z, 2);
    }

    [Fact]
    public void PauseMenuOpensClosesAndKeepsTheFov()
    {
        var screen = Do("key Escape", "set fovSlider 90", "show");
        Assert.Contains("txtMapPercentage: Map Destroyed: 0.00/100%", screen);
        Assert.Contains("txtFov: 90", screen);
        // The FOV slider sets the camera's field of view directly, and the open pause menu frees
        // the cursor.
        Assert.Equal((90, CursorLockMode.None), (Camera.main.fieldOfView, Cursor.lockState));
        Do("click openSettings");
        Assert.DoesNotContain("txtFov", Do("key Escape", "show"));
        Assert.Contains("txtFov", Do("show"));
        Assert.DoesNotContain("txtFov", Do("key Escape", "show"));
        // Closing the menu locks the cursor again.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The chosen FOV is still on the slider after reloadScene.
        Assert.Contains("fovSlider: 90", Do("key Escape", "click reloadScene", "key Escape", "show"));
        Do("click exitGame");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void WeaponKeysShowOnlyThatWeaponAndNothingFiresWhilePaused()
    {
        Do("key Alpha2");
        Assert.Equal((false, true, false), (Find("Fireball").activeSelf, Find("Shotgun").activeSelf, Find("RPG").activeSelf));
        // The selected weapon's icon is at alpha 255, and the others are dimmed to 0.6.
        Assert.Equal(255, Find("rimgShotgun").GetComponent<UnityEngine.UI.RawImage>().color.a);
        Assert.Equal(0.6f, Find("rimgFireball").GetComponent<UnityEngine.UI.RawImage>().color.a);
        Do("key Escape", "mouse 0", "click openSettings", "mouse 0");
        // Clicks made while the pause menu or the settings are open spawn no bullet.
        Assert.Equal(0, Count("Bullet(Clone)"));
    }

    [Fact]
    public void FireballFliesFromTheHandAndIsGoneAfterTenSeconds()
    {
        Do("look 0 10", "mouse 0");
        var rb = Find("FireBall(Clone)").GetComponent<Rigidbody>();
        Assert.Equal(35, rb.velocity.magnitude, 2);
        // The fireball moves at 35 along the camera's forward, so its vertical speed is 35 times
        // forward.y.
        Assert.Equal(Camera.main.transform.forward.y * 35, rb.velocity.y, 2);
        Do("wait 9.9");
        Assert.Equal(1, Count("FireBall(Clone)"));
        Do("wait 0.2");
        // The fireball lasts between 9.9 and 10.1 seconds.
        Assert.Equal(0, Count("FireBall(Clone)"));
    }

    [Fact]
    public void ShotgunFiresTowardTheCrosshairAndReloads()
    {
        // The second click, 0.2 seconds after the first, fires nothing because the shotgun is
        // still reloading.
        Do("key Alpha2", "mouse 0", "wait 0.2", "mouse 0");
        Assert.Equal(1, Count("Bullet(Clone)"));
        var bullet = Find("Bullet(Clone)").GetComponent<Rigidbody>();
        var toCrosshair = new Vector3(0, 1.6f, 9.5f) - bullet.transform.position;
        // The speed along the line to the crosshair point is 65, whichever sign the dot product
        // has.
        Assert.Equal(65, System.Math.Abs(Vector3.Dot(toCrosshair.normalized, bullet.velocity)), 1);
        Do("wait 0.4", "look 0 60", "mouse 0");
        // By 0.6 seconds after the first shot the shotgun fires again.
        Assert.Equal(2, Count("Bullet(Clone)"));
        Do("wait 5");
        Assert.Equal(0, Count("Bullet(Clone)"));
    }

    [Fact]
    public void RocketLauncherHidesItsTipUntilReloaded()
    {
        Do("key Alpha3", "mouse 0");
        Assert.False(Find("rpgTip").activeSelf);
        // Until the tip shows again, a click launches no second rocket.
        Do("mouse 0", "wait 0.5");
        Assert.Equal(1, Count("Rocket(Clone)"));
        Assert.True(Find("rpgTip").activeSelf);
        Do("mouse 0");
        Assert.Equal(2, Count("Rocket(Clone)"));
    }

    [Fact]
    public void ProjectileFreesTheBlocksInTheBlastAndCountsThem()
    {
        // The constructor has already entered the world without a login, so the test restarts from
        // the lobby to log in.
        Host.Start();
        PlayAsNewPlayer();
        Do("mouse 0", "wait 0.5");
        var broken = Engine.SceneObjects.Where(o => o.name == "Block" && o.GetComponent<Rigidbody>()).ToList();
        Assert.Equal(4, broken.Count);
        // The freed blocks are the ones given a Rigidbody; they stay visible and are pushed
        // forward along +z.
        Assert.All(broken, b => Assert.True(b.GetComponent<MeshRenderer>().enabled && b.GetComponent<Rigidbody>().velocity.z > 0));
        Assert.Equal(4, GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().CurrentSessionBlocksDestroyed);
    }

    [Fact]
    public void QuittingAndClearingTheMapAddToTheAccount()
    {
        Host.Start();
        PlayAsNewPlayer();
        // clearBroken from the pause menu adds one MapClears to the logged-in account.
        Do("mouse 0", "look -3 0", "mouse 0", "wait 0.5", "key Escape", "click clearBroken", "key Escape", "key Escape");
        Assert.Equal(1, Db.Collections["Account"][0]["MapClears"]);
        Do("click exitGame");
        // The straight shot frees four blocks in the test above, so a total of six means the
        // turned shot added two; the session total is written when the game exits.
        Assert.Equal(6, Db.Collections["Account"][0]["Destruction"]);
    }
}
