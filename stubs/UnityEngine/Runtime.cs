// Stand-in for Unity's runtime services: Debug, Application, Resources (prefabs the host registers and
// blank placeholder assets named after files under Resources/), Input, attributes, and plain assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
        }
        /// <summary>
        /// Draws nothing. Unity draws the line in the Scene view, and in the Game view when gizmos
        /// are shown.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        // Stand-in: the folder beside the program, or one a test sets.
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // Stand-in: set once Quit has run, so the host stops.
        public static bool hasQuit;

        public static void Quit()
        {
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) Lifecycle.Call(b, "OnApplicationQuit");
            hasQuit = true;
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Font : Object { }
    public class RuntimeAnimatorController : Object
    {
        // Stand-in: the state names of the controller; a placeholder has none.
        public readonly List<string> stateNames = new List<string>();
    }
    public class ScriptableObject : Object { }

    public static class Resources
    {
        // Stand-in: the folder that holds the placeholders, copied beside the program.
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Stand-in: the host registers the builder of a prefab under the path the scripts load.
        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabBuilders[path] = builder; }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            if ((type == null || type == typeof(GameObject)) && prefabBuilders.TryGetValue(path, out var build))
            {
                if (!loaded.TryGetValue(path, out Object prefab)) loaded[path] = prefab = PlayerLoop.BuildAsset(build);
                return prefab;
            }
            string file = Files(Path.GetDirectoryName(path)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : Asset(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path.Trim('/'));
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Asset(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        static IEnumerable<string> Files(string dir)
        {
            string full = Path.Combine(root, dir ?? "");
            return Directory.Exists(full) ? Directory.GetFiles(full) : new string[0];
        }

        static Object Asset(string file, Type type)
        {
            if (type == null)
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".wav": case ".ogg": case ".mp3": type = typeof(AudioClip); break;
                    case ".controller": type = typeof(RuntimeAnimatorController); break;
                    case ".ttf": case ".otf": type = typeof(Font); break;
                    default: type = typeof(Sprite); break;
                }
            // A load typed as plain Object gives a Sprite placeholder whatever the file holds,
            // whereas Unity returns the asset as its real type.
            if (type == typeof(Object)) type = typeof(Sprite);
            string key = file + "|" + type.Name;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
                asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileNameWithoutExtension(file);
                loaded[key] = asset;
            }
            return asset;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        static Input()
        {
            PlayerLoop.earlyUpdate += () => { down.Clear(); down.UnionWith(tapped); tapped.Clear(); };
        }

        // Stand-in: the host taps a key; GetKeyDown answers true for it during the next frame.
        public static void TapKey(KeyCode key) { tapped.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
