/*
 * Tests the lobby, register and settings screens through the host's commands and the text that
 * "show" prints, where a coloured element carries its RGBA value in brackets. The Account and Game
 * collections are read or seeded directly, so the tests can check what the screens store and what
 * they display. The first test breaks MONGODB_URI for the rest of its run. GameTest's constructor
 * sets the variable again before each test.
 */
using System.Linq;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyStartsAndFindsNoUpdates()
    {
        var screen = Do("show");
        Assert.Contains("Scene: LobbyScene", screen);
        Assert.Contains("txtUpdateCheck: NO UPDATES AVAILABLE", screen);
        // A mistyped connection string is reported where the lobby and the lava mode connect.
        System.Environment.SetEnvironmentVariable("MONGODB_URI", "127.0.0.1:" + Db.Port);
        // The URI lacks its scheme, and the exception name appears in the printed output of both
        // commands, so the later commands still run.
        Assert.Contains("MongoConfigurationException", Do("click RegisterAccount", "click Back"));
        Assert.Contains("MongoConfigurationException", Do("click PlayWorldScene", "key Escape", "click StartGamemode"));
    }

    [Fact]
    public void LogInShowsTheProfileAndKeepsThePlayerAcrossScenes()
    {
        Register("ann", "secret");
        Assert.Contains("txtValidLogin", Do("type ifUsername ann", "type ifPassword wrong", "click Login", "show"));
        // Editing the password clears the login error.
        Assert.DoesNotContain("txtValidLogin", Do("type ifPassword secret", "show"));
        // An unknown username fails too, even with a password that belongs to another account.
        Assert.Contains("txtValidLogin", Do("type ifUsername nobody", "click Login", "show"));
        var screen = Do("type ifUsername ann", "type ifPassword secret", "click Login", "show");
        // The first account registered gets user id 1, and all its counters start at zero.
        Assert.Contains("txtUserID: User ID: 1", screen);
        Assert.Contains("txtUsername: ann", screen);
        Assert.Contains("txtBlocksDestroyed: Blocks Destroyed: 0", screen);
        Assert.Contains("txtFloorIsLava: Floor is Lava: 0", screen);
        Do("click PlayWorldScene", "wait 0.1");
        // The PlayerInfo object made at login survives the switch to WorldScene and keeps the id.
        Assert.Equal(1, GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().getUID());
    }

    [Fact]
    public void LoggingInAgainSetsTheKeptPlayersId()
    {
        Register("ann", "secret");
        Register("bob", "hunter2");
        Do("type ifUsername ann", "type ifPassword secret", "click Login", "type ifUsername bob", "type ifPassword hunter2", "click Login");
        // The second login reuses the kept PlayerInfo rather than adding one, and its id becomes 2
        // because bob registered second.
        Assert.Single(Engine.SceneObjects, o => o.name == "PlayerInfo");
        Assert.Equal(2, GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().getUID());
    }

    [Fact]
    public void LeaderboardRanksByTheChosenScore()
    {
        // Each tuple is (Username, Destruction, MapClears, GMLavaWins), so every score gives a
        // different order: by Destruction bob 9, ann 5, cy 1; by MapClears cy 3, ann 1, bob 0.
        Db.Collections["Account"] = new[] { ("ann", 5, 1, 0), ("bob", 9, 0, 2), ("cy", 1, 3, 1) }.Select(a => new BsonDocument
            { { "Username", a.Item1 }, { "Destruction", a.Item2 }, { "MapClears", a.Item3 }, { "GMLavaWins", a.Item4 } }).ToList();
        // Contains checks only the top two rows here; the EndsWith checks below fix the whole
        // order.
        Assert.Contains("Rank: 1 Username: bob TypeScore: Blocks Destroyed: 9 Rank: 2 Username: ann", Rows(Do("click SetLbDestruction", "show")));
        Assert.EndsWith("Rank: 1 Username: cy TypeScore: Map Clears: 3 Rank: 2 Username: ann TypeScore: Map Clears: 1 Rank: 3 Username: bob TypeScore: Map Clears: 0",
            Rows(Do("click SetLbClears", "show")));
        Assert.EndsWith("Rank: 1 Username: bob TypeScore: Lava Game Wins: 2 Rank: 2 Username: cy TypeScore: Lava Game Wins: 1 Rank: 3 Username: ann TypeScore: Lava Game Wins: 0",
            Rows(Do("click SetLbFloorIsLava", "show")));
    }

    /// <summary>
    /// Keeps only the trimmed leaderboard lines and joins them with spaces, so each entry reads as
    /// "Rank: n Username: x TypeScore: ..." on one line.
    /// </summary>
    static string Rows(string screen) => string.Join(" ", screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Rank") || l.StartsWith("Username") || l.StartsWith("TypeScore")));

    [Fact]
    public void NewerVersionOffersTheDownload()
    {
        // A Version above the running one makes the check report an update; the same button then
        // turns into the download link.
        Db.Collections["Game"][0]["Version"] = "1.1";
        var screen = Do("click cmdCheckUpdates", "show");
        Assert.Contains("txtUpdateCheck: UPDATE AVAILABLE 1.1", screen);
        Assert.Contains("cmdCheckUpdates: Go to download", screen);
        Assert.Contains("OpenURL: https://example.com/download", Do("click cmdCheckUpdates"));
    }

    [Fact]
    public void NavigatesBetweenScenes()
    {
        Assert.Contains("Scene: WorldScene", Do("click PlayWorldScene", "show"));
        // Host.Start goes back to the lobby, so the register screen is reached from there.
        Host.Start();
        Assert.Contains("Scene: RegisterScene", Do("click RegisterAccount", "show"));
        Assert.Contains("Scene: LobbyScene", Do("click Back", "show"));
    }

    [Fact]
    public void RegisterStoresTheAccountWithASaltedHash()
    {
        Do("click RegisterAccount");
        // A missing username turns its label red; the next command leaves the password empty and
        // marks that label instead.
        Assert.Contains("txtUsernameLabel: Username (RGBA(1.000, 0.000, 0.000, 1.000))", Do("type ifPassword pw", "click cmdRegister", "show"));
        Assert.Contains("txtPasswordLabel: Password (RGBA(1.000, 0.000, 0.000, 1.000))", Do("type ifUsername ann", "type ifPassword", "click cmdRegister", "show"));
        Assert.Contains("Scene: LobbyScene", Do("type ifPassword secret", "click cmdRegister", "show"));
        var account = Db.Collections["Account"].Single();
        Assert.Equal(1, account["UserID"]);
        Assert.Equal(0, account["Destruction"]);
        // Only a salted hash is stored, and HashSaltScript verifies it against the plain password.
        Assert.NotEqual("secret", account["Password"].AsString);
        Assert.True(new HashSaltScript().VerifyPassword("secret", account["Password"].AsString));
        // Registering takes the id from the Game document's NextID and advances it from 1 to 2.
        Assert.Equal(2, Db.Collections["Game"][0]["NextID"]);
        // A name already taken is refused, and no second account is written.
        Assert.Contains("txtUsernameTaken: Username Taken", Register("ann", "other"));
        Assert.Single(Db.Collections["Account"]);
    }

    [Fact]
    public void NameLengthIndicatorCountsToThirty()
    {
        Do("click RegisterAccount");
        var screen = Do("type ifUsername ann", "show");
        Assert.Contains("txtUsernameIndicator: 3/30", screen);
        Assert.Contains("txtUsernameTaken: Available", screen);
        // At 30 characters the counter turns red; an empty name prints "/30" with no count.
        Assert.Contains("txtUsernameIndicator: 30/30 (RGBA(1.000, 0.000, 0.000, 1.000))", Do("type ifUsername " + new string('a', 30), "show"));
        Assert.Contains("txtUsernameIndicator: /30", Do("type ifUsername", "show"));
    }

    [Fact]
    public void SettingsAreAppliedSavedAndShownAgain()
    {
        // Index 0 of the resolution list is 1280 wide, refresh index 1 sets vSyncCount 1, and
        // graphics index 2 is quality level High.
        Do("click OpenSettings", "set ResolutionDropdown 0", "set RefreshRateDropdown 1", "set GraphicsDropdown 2", "set VolumeSlider -20", "set SetFullScreen false");
        Assert.Equal((1280, 1, 2, false), (Screen.width, QualitySettings.vSyncCount, QualitySettings.GetQualityLevel(), Screen.fullScreen));
        Assert.DoesNotContain("VolumeSlider", Do("click SettingsBackButton", "show"));
        var screen = Do("click OpenSettings", "show");
        Assert.Contains("ResolutionDropdown: 1280 x 720 @ 60 Hz", screen);
        Assert.Contains("RefreshRateDropdown: Every V Blank", screen);
        Assert.Contains("GraphicsDropdown: High", screen);
        Assert.Contains("VolumeSlider: -20", screen);
        // Escape closes the settings like the Back button, and the saved volume is shown when they
        // are reopened.
        Assert.DoesNotContain("VolumeSlider", Do("key Escape", "show"));
        Assert.Contains("VolumeSlider: -20", Do("click OpenSettings", "show"));
    }
}
