// The example host's lobby, registration and settings: built as the editor would build them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class Host
{
    // The version that this build of the game is; the database's Game document holds the newest.
    const string Version = "1.0";

    /// <summary>
    /// Everything hangs off one Canvas root that also carries LobbyScript and HashSaltScript, and
    /// LobbyScript's fields are filled as the inspector would; Engine.Load runs this builder with
    /// Awake held back, so the scripts wake only once all fields are set.
    /// </summary>
    static void Lobby()
    {
        var canvas = Add<Canvas>("Canvas", null).transform;
        var lobby = canvas.gameObject.AddComponent<LobbyScript>();
        canvas.gameObject.AddComponent<HashSaltScript>();
        // A prefab kept out of the scene until something instantiates it; the lobby and the world
        // each build their own.
        lobby.settingsPrefab = SettingsCanvas();
        // Both fields report every change to the same resetIndicators method.
        lobby.ifUsername = Field("ifUsername", canvas, lobby, "resetIndicators");
        lobby.ifPassword = Field("ifPassword", canvas, lobby, "resetIndicators");
        lobby.txtValidLogin = Text("txtValidLogin", canvas, "Invalid username or password");
        lobby.txtProfileIndicator = Text("txtProfileIndicator", canvas, "Log in to see your profile");
        lobby.txtUsername = Text("txtUsername", canvas);
        lobby.txtUserID = Text("txtUserID", canvas);
        lobby.txtStatsHeader = Text("txtStatsHeader", canvas, "STATS");
        lobby.txtBlocksDestroyed = Text("txtBlocksDestroyed", canvas);
        lobby.txtMapClears = Text("txtMapClears", canvas);
        lobby.txtGamemodeHeader = Text("txtGamemodeHeader", canvas, "GAMEMODES");
        lobby.txtFloorIsLava = Text("txtFloorIsLava", canvas);
        lobby.txtGameVersion = Text("txtGameVersion", canvas, Version);
        lobby.txtUpdateCheck = Text("txtUpdateCheck", canvas);
        lobby.cmdCheckUpdates = Btn("cmdCheckUpdates", canvas, lobby, "CheckUpdates");
        // The button's caption is a child text with the same name as the button, so "show" lists
        // the caption under that name.
        Text("cmdCheckUpdates", lobby.cmdCheckUpdates.transform, "Check for updates");
        // Each button's object name is the LobbyScript method it calls, so "click Login" runs
        // Login; these buttons are kept in no field.
        foreach (var method in new[] { "Login", "PlayWorldScene", "RegisterAccount", "OpenSettings", "SetLbDestruction", "SetLbClears", "SetLbFloorIsLava" })
            Btn(method, canvas, lobby, method);

        // The leaderboard row prefab: a root with LeaderboardPrefabScript and three child texts
        // that its fields point at; Engine.Clone remaps those fields to each copy's own children.
        var row = Engine.Prefab(Add<LeaderboardPrefabScript>("LeaderboardPrefab", null));
        (row.Rank, row.Username, row.TypeScore) = (Text("Rank", row.transform), Text("Username", row.transform), Text("TypeScore", row.transform));
        lobby.LeaderboardPrefab = row.gameObject;
        lobby.ContentSrollView = Add<ScrollRect>("ContentSrollView", canvas);
        // The content object is a child of the scroll view and also its content.
        lobby.LobbyMemberListContent = Obj("LobbyMemberListContent", lobby.ContentSrollView.transform);
        lobby.ContentSrollView.content = lobby.LobbyMemberListContent.transform;
    }

    /// <summary>
    /// Built like the lobby, but only the username field has a listener: typing a password calls
    /// nothing, while every username change calls updateIndicators.
    /// </summary>
    static void Register()
    {
        var canvas = Add<Canvas>("Canvas", null);
        var register = canvas.gameObject.AddComponent<RegisterScript>();
        canvas.gameObject.AddComponent<HashSaltScript>();
        register.canvas = canvas;
        register.txtUsernameLabel = Text("txtUsernameLabel", canvas.transform, "Username");
        register.ifUsername = Field("ifUsername", canvas.transform, register, "updateIndicators");
        // Starts as "/30" before anything is typed.
        register.txtUsernameIndicator = Text("txtUsernameIndicator", canvas.transform, "/30");
        register.txtUsernameTaken = Text("txtUsernameTaken", canvas.transform);
        register.txtPasswordLabel = Text("txtPasswordLabel", canvas.transform, "Password");
        register.ifPassword = Add<TMP_InputField>("ifPassword", canvas.transform);
        register.cmdRegister = Btn("cmdRegister", canvas.transform, register, "Register");
        Text("cmdRegister", register.cmdRegister.transform, "Register");
        // Back is wired but kept in no field.
        Btn("Back", canvas.transform, register, "Back");
    }

    // The SettingsCanvas prefab, opened from the lobby and from the pause menu.
    static GameObject SettingsCanvas()
    {
        // The SettingsScript object is the prefab root and also its own panel, since
        // SettingsPanelPrefab points back at it.
        var settings = Engine.Prefab(Add<SettingsScript>("SettingsCanvas", null));
        var panel = settings.transform;
        panel.gameObject.AddComponent<Canvas>();
        settings.SettingsPanelPrefab = panel.gameObject;
        settings.SettingsBackButton = Btn("SettingsBackButton", panel, settings, "CloseMenu");
        // A new AudioMixer object is made in code rather than taken from an asset.
        settings.AudioMixer = new AudioMixer();
        // Range -80 to 0, starting at its top.
        settings.VolumeSlider = Slide("VolumeSlider", panel, -80, 0, 0, settings, "SetVolume");
        // Built with no options, unlike the two dropdowns below.
        settings.ResolutionDropdown = Dropdown("ResolutionDropdown", panel, settings, "SetResolution");
        settings.RefreshRateDropdown = Dropdown("RefreshRateDropdown", panel, settings, "SetRefreshRate", "Don't Sync", "Every V Blank", "Every Second V Blank");
        settings.GraphicsDropdown = Dropdown("GraphicsDropdown", panel, settings, "SetQuality", "Low", "Medium", "High", "Ultra");
        var fullScreen = Add<Toggle>("SetFullScreen", panel);
        // The listener is added after isOn is set, so this starting value calls no SetFullScreen.
        fullScreen.isOn = Screen.fullScreen;
        fullScreen.onValueChanged.AddPersistentListener(settings, "SetFullScreen");
        return settings.gameObject;
    }
}
