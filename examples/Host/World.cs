// The example host's world: built as the editor would build it. Layers: 6 ground, 7 blocks, 8 lava balls.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Layer masks, one bit per layer number: Ground | Blocks is 64 + 128 = 192, and adding
    /// LavaBalls gives 448.
    /// </summary>
    const int Ground = 1 << 6, Blocks = 1 << 7, LavaBalls = 1 << 8;

    /// <summary>
    /// Takes a layer number, not a mask, and sets it with the scale after the collider is added;
    /// the position is local to the parent.
    /// </summary>
    static GameObject Solid<T>(string name, Transform parent, int layer, Vector3 position, Vector3 scale) where T : Collider, new()
    {
        var go = Obj(name, parent, position.x, position.y, position.z);
        go.AddComponent<T>();
        (go.layer, go.transform.localScale) = (layer, scale);
        return go;
    }

    // A projectile prefab: a rigidbody without gravity, its collider and the script that breaks blocks.
    static GameObject Projectile<T>(string name, float size, bool breaks = true) where T : Collider, new()
    {
        // Breaking projectiles stay on layer 0, the others go on layer 8, which is in the
        // LavaBalls mask that the shotgun, the RPG and the lava mode use as ImpactLayers; size
        // scales the object evenly.
        var go = Engine.Prefab(Solid<T>(name, null, breaks ? 0 : 8, Vector3.zero, Vector3.one * size));
        go.AddComponent<Rigidbody>().useGravity = false;
        // Only breaking projectiles get CollisionScript, set to act on layer 7, the blocks.
        if (breaks) go.AddComponent<CollisionScript>().explosionLayers = Blocks;
        return go;
    }

    static void World()
    {
        // A 200 by 200 slab centred at y -0.5, so its top is at y 0.
        Solid<BoxCollider>("Ground", null, 6, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        // A tower higher than the lava rises, wide enough to dodge lava balls on by walking.
        Solid<BoxCollider>("Tower", null, 6, new Vector3(35, 25.5f, 0), new Vector3(30, 51, 20));
        // Centred at y 58 with height 14, so it runs from 51, the tower top, to 65, on the tower's
        // edge at x 20 to 21.
        Solid<BoxCollider>("Flagpole", null, 6, new Vector3(20.5f, 58, 0), new Vector3(1, 14, 1));
        // Environment sits at z 10 and is tagged Destructible; the blocks below are its children.
        var environment = Obj("Environment", null, 0, 0, 10);
        environment.tag = "Destructible";
        // Six unit cubes in a wall of three by two: i % 3 - 1 gives x -1, 0, 1 and i / 3 the row,
        // so i = 4 lands at local (0, 1.5, 0), world (0, 1.5, 10).
        for (int i = 0; i < 6; i++)
            Solid<BoxCollider>("Block", environment.transform, 7, new Vector3(i % 3 - 1, 0.5f + i / 3, 0), Vector3.one).AddComponent<MeshRenderer>();

        // The player stands at y 1 and its groundCheck child at local -1, which is y 0, the
        // ground's top.
        var player = Obj("Player", null, 0, 1, 0);
        var controller = player.AddComponent<CharacterController>();
        var (movement, gun, weapons) = (player.AddComponent<PlayerMovement>(), player.AddComponent<GrapplingGun>(), player.AddComponent<PlayerWeapons>());
        var (fireball, shotgun, rpg, pause) = (player.AddComponent<Fireball>(), player.AddComponent<Shotgun>(), player.AddComponent<RPG>(), player.AddComponent<PauseMenuScripts>());
        var groundCheck = Obj("groundCheck", player.transform, 0, -1, 0).transform;
        // At local height 0.6, so the camera starts at world y 1.6.
        var camera = Add<Camera>("CameraModel", player.transform);
        (camera.transform.localPosition, camera.gameObject.tag) = (new Vector3(0, 0.6f, 0), "MainCamera");
        var hand = Obj("PlayerHand", camera.transform, 0.4f, -0.3f, 0.8f);
        weapons.Fireball = Obj("Fireball", camera.transform, 0.4f, -0.3f, 0.8f);
        weapons.Shotgun = Obj("Shotgun", camera.transform, 0.4f, -0.3f, 0.6f);
        weapons.RPG = Obj("RPG", camera.transform, 0.4f, -0.3f, 0.6f);
        // Only the fireball model starts shown.
        weapons.Shotgun.SetActive(false);
        weapons.RPG.SetActive(false);
        var grapple = Obj("GrapplingGun", camera.transform, -0.4f, -0.3f, 0.6f);

        var canvas = Add<Canvas>("Canvas", null).transform;
        var panel = Obj("PausePanel", canvas);
        (weapons.rimgFireball, weapons.rimgShotgun, weapons.rimgRPG) = (Add<RawImage>("rimgFireball", canvas), Add<RawImage>("rimgShotgun", canvas), Add<RawImage>("rimgRPG", canvas));
        weapons.rimgShotgun.color = weapons.rimgRPG.color = new Color(255, 255, 255, 0.6f);
        weapons.pauseMenu = panel;

        (movement.controller, movement.groundCheck, movement.groundMask, movement.playerBody, movement.CameraModel, movement.PausePanel) =
            (controller, groundCheck, Ground | Blocks, player.transform, camera, panel);
        // Sensitivity from 100 to 1000, starting at 400.
        movement.sensitivitySlider = Slide("sensitivitySlider", panel.transform, 100, 1000, 400, movement, "setSensitivity");
        movement.txtMouseS = Text("txtMouseS", panel.transform);
        (gun.controller, gun.CameraModel, gun.grappableLayers) = (controller, camera, Ground | Blocks);
        gun.grappleTip = Obj("grappleTip", grapple.transform, 0, 0, 0.5f);
        gun.grapplePuller = Obj("grapplePuller", grapple.transform, 0, 0, 0.2f);
        var rope = grapple.AddComponent<GrapplingRope>();
        (rope.lr, rope.grapplingGun, rope.quality, rope.damper, rope.strength, rope.velocity, rope.waveCount, rope.waveHeight) =
            (grapple.AddComponent<LineRenderer>(), gun, 200, 14, 800, 15, 3, 1);
        rope.affectCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        (fireball.CameraModel, fireball.PlayerHand, fireball.FireBall) = (camera, hand, Projectile<SphereCollider>("FireBall", 0.5f));
        (shotgun.CameraModel, shotgun.ShotgunModel, shotgun.ImpactLayers) = (camera, weapons.Shotgun, Ground | Blocks | LavaBalls);
        (shotgun.bulletPrefab, shotgun.ShotgunTip) = (Projectile<CapsuleCollider>("Bullet", 0.2f), Obj("ShotgunTip", weapons.Shotgun.transform, 0, 0, 0.5f));
        (rpg.CameraModel, rpg.RocketPrefab, rpg.ImpactLayers) = (camera, Projectile<BoxCollider>("Rocket", 0.3f), Ground | Blocks | LavaBalls);
        rpg.rpgTip = Obj("rpgTip", weapons.RPG.transform, 0, 0, 0.5f);

        (pause.Camera, pause.PauseMenuPanel, pause.SettingsPrefab, pause.EnvironmentFolder) = (camera, panel, SettingsCanvas(), environment);
        // FOV runs from 60 to 120, and txtFov starts at the same 60 as the slider.
        pause.fovSlider = Slide("fovSlider", panel.transform, 60, 120, 60, pause, "changeFOV");
        pause.txtFov = Text("txtFov", panel.transform, "60");
        pause.txtMapPercentage = Text("txtMapPercentage", panel.transform);
        // Buttons named after the PauseMenuScripts methods they call.
        foreach (var method in new[] { "openSettings", "reloadScene", "clearBroken", "exitGame" }) Btn(method, panel.transform, pause, method);
        // Closing goes through PlayerMovement, not PauseMenuScripts.
        Btn("closePauseMenu", panel.transform, movement, "closePauseMenu");

        // The floor-is-lava mode: the lava is the platform that rises, and the monster spits lava balls.
        var lava = Solid<BoxCollider>("LavaPlatform", null, 0, new Vector3(0, -6, 0), new Vector3(200, 0.2f, 200));
        var gm = lava.AddComponent<GmLavaScript>();
        (gm.LavaPlatform, gm.Player, gm.PlayerGroundCheck, gm.ImpactLayers) = (lava, player, groundCheck.gameObject, Ground | Blocks | LavaBalls);
        // The monster floats at (35, 53, 60): above the tower's height of 51 and 50 beyond its far
        // side at z 10, with its mouth 2 further along z.
        gm.LavaMonster = Obj("LavaMonster", null, 35, 53, 60);
        gm.LavaMonsterMouth = Obj("LavaMonsterMouth", gm.LavaMonster.transform, 0, 0, 2);
        gm.txtLavaGM = Text("txtLavaGM", canvas, "Lava: ");
        // A non-breaking projectile, so it goes on the lava-ball layer.
        gm.LavaBall = Projectile<SphereCollider>("LavaBall", 1, false);
        Btn("StartGamemode", panel.transform, gm, "StartGamemode");
        // These start inactive, and Engine wakes scripts only on active objects, so GmLavaScript's
        // Awake waits until the lava is shown; the StartGamemode button sits on the hidden pause
        // panel.
        foreach (var hidden in new[] { lava, gm.LavaMonster, gm.txtLavaGM.gameObject, panel }) hidden.SetActive(false);
    }
}
