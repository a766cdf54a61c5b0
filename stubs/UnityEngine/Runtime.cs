// Stand-in for the Unity engine (not Unity): time, screen, application, logging, saved
// preferences, resources, sound, camera and renderers. What a player would see or hear is
// printed as one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s in this stub, unlike Unity, where it is the duration of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        LinuxPlayer
    }

    public static class Application
    {
        /// <summary>
        /// Always 1.0 in this stub, unlike Unity, which reports the project's version.
        /// </summary>
        public static string version => "1.0";
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Only Windows or Linux in this stub, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static void Quit()
        {
            Engine.Print("quit");
            foreach (var b in Engine.Behaviours().ToList())
                Engine.Call(b, "OnApplicationQuit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Prints the link in this stub instead of opening it, as Unity does.
            Engine.Print("open: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("log: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Print("error: " + message);
        }

        public static void LogException(Exception exception)
        {
            var frame = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Engine.Print($"exception: {exception.GetType().Name}: {exception.Message} {frame}");
        }
    }

    /// <summary>
    /// Kept in a small file; Save writes it.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, string>();
                if (File.Exists(Engine.PrefsFile))
                    foreach (var line in File.ReadAllLines(Engine.PrefsFile).Where(l => l.Contains('=')))
                        values[line[..line.IndexOf('=')]] = Uri.UnescapeDataString(line[(line.IndexOf('=') + 1)..]);
                return values;
            }
        }

        public static string GetString(string key) => Values.TryGetValue(key, out var value) ? value : "";

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value;

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            File.WriteAllLines(Engine.PrefsFile, Values.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Stable on one machine: taken from the machine's and the user's names.
        /// </summary>
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive is never returned here, unlike Unity's float
        /// Range, which includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Prefabs.TryGetValue(path, out var found) ? found : null;

        public static T[] LoadAll<T>(string path) where T : Object =>
            Engine.Sheets.TryGetValue(path, out var sprites) ? sprites.OfType<T>().ToArray() : new T[0];
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        private Material instance;

        public Material material => instance ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
            Engine.Print("sound: " + name);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Matrix4x4 projectionMatrix;

        /// <summary>
        /// The orthographic projection of the current size and screen aspect.
        /// </summary>
        public void ResetProjectionMatrix()
        {
            projectionMatrix = new Matrix4x4
            {
                m00 = Screen.height / (orthographicSize * Screen.width),
                m11 = 1 / orthographicSize
            };
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored in this stub; Unity adds the required component.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };

        /// <summary>
        /// The scene is loaded at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            new AsyncOperation(sceneName, 1);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation(sceneName, 2);
    }
}
