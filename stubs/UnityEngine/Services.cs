// Stand-in for the Unity engine (not Unity itself): time, input fed by the host, the application,
// saved preferences, the screen, quality settings, the camera and the other small services the
// scripts call. Nothing is rendered and no sound is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 every frame, where Unity's value is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32, Alpha1 = 49, Alpha2, Alpha3, A = 97, D = 100, E, S = 115, W = 119,
        Mouse0 = 323, Mouse1
    }

    public static class Input
    {
        internal static Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static float mouseX, mouseY;

        public static bool GetKey(KeyCode key) => held.ContainsKey(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only "Jump" on the space key is known here and any other name gives false; Unity reads
        /// buttons from the project's input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && GetKeyDown(KeyCode.Space);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 from the WASD keys, with none of the
        /// smoothing, arrow keys or joystick input that Unity's default axes have.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => 0
        };

        internal static void EndFrame()
        {
            down.Clear();
            mouseX = mouseY = 0;
            foreach (var k in held.Keys.ToList())
                if (--held[k] <= 0) held.Remove(k);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            foreach (var mb in Engine.Scripts()) Engine.Send(mb, "OnApplicationQuit");
            Engine.Quitting = true;
        }
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) ? (float)v : 0;
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void Save() { }
    }

    public static class Screen
    {
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 144 }
        };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Ignores the refresh rate, which Unity uses to pick the display mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => (width, height, fullScreen) = (w, h, full);
    }

    public static class QualitySettings
    {
        static int level;
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Engine.SceneObjects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public class Canvas : Behaviour { }

    public class MeshRenderer : Behaviour { }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // Loads at the start of the next frame, as Unity does, with the builder the host registered.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// Stores nothing and always returns true; Unity returns false when the mixer has no
        /// exposed parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value) => true;
    }
}
