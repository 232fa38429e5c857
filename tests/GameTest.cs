using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the README does: a fresh database stand-in seeded from data/, then
// the host's start, and drives it with the host's commands.
public abstract class GameTest
{
    protected readonly MongoServer Db;
    readonly StringWriter screen = new StringWriter();

    protected GameTest()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "data", "Game.json"))) dir = Path.GetDirectoryName(dir);
        Db = new MongoServer(0, Path.Combine(dir, "data"));
        Environment.SetEnvironmentVariable("MONGODB_URI", "mongodb://127.0.0.1:" + Db.Port);
        Console.SetOut(screen);
        Host.Start();
    }

    protected string Register(string name, string password) =>
        Do("click RegisterAccount", "type ifUsername " + name, "type ifPassword " + password, "click cmdRegister", "show");

    // Registers and logs in a new player, then enters the world.
    protected void PlayAsNewPlayer()
    {
        Register("ann", "secret");
        Do("type ifUsername ann", "type ifPassword secret", "click Login", "click PlayWorldScene");
    }

    protected static GameObject Find(string name) => Engine.SceneObjects.FirstOrDefault(o => o.name == name);

    // Runs the commands and returns what they printed.
    protected string Do(params string[] commands)
    {
        screen.GetStringBuilder().Clear();
        foreach (var c in commands) Host.Run(c);
        return screen.ToString();
    }
}
