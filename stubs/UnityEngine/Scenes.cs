// Stand-in for UnityEngine.SceneManagement and UnityEngine.Audio: scenes are built by builders the
// host registers; the mixer stores its exposed floats and finds its groups by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string activeScene = "";
        static string pending;
        static AsyncOperation pendingOperation;
        internal static event Action beforeSceneWake;

        // Stand-in: the host registers the builder of each scene under its name.
        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            // For an unregistered scene, the stub logs the error and returns an operation that
            // never completes, while Unity returns null.
            if (!builders.ContainsKey(sceneName)) { LoadScene(sceneName); return op; }
            pendingOperation = op;
            PlayerLoop.earlyUpdate += Progress;
            PlayerLoop.reset += () => PlayerLoop.earlyUpdate -= Progress;
            void Progress()
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    PlayerLoop.earlyUpdate -= Progress;
                    pending = sceneName;
                }
            }
            return op;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation op = pendingOperation;
            pending = null;
            pendingOperation = null;
            activeScene = name;
            Console.WriteLine("[scene] " + name);
            PlayerLoop.BuildScene(builders[name]);
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        internal static void ResetState()
        {
            pending = null;
            pendingOperation = null;
            activeScene = "";
        }

        internal static void RaiseBeforeWake() { beforeSceneWake?.Invoke(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;
        /// <summary>
        /// The fade time is ignored and the snapshot is only recorded, while Unity blends the mixer
        /// toward the snapshot over timeToReach seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) { mixer.lastSnapshot = this; }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        // Stand-in: the snapshot applied last.
        public AudioMixerSnapshot lastSnapshot;

        // Stand-in: the host names the exposed parameters, groups and snapshots of the project's mixer.
        public AudioMixer(string[] exposedParameters, string[] groupNames)
        {
            foreach (string p in exposedParameters) exposed[p] = 0f;
            foreach (string g in groupNames) groups.Add(new AudioMixerGroup { name = g });
        }

        // Stand-in: a snapshot of this mixer.
        public AudioMixerSnapshot AddSnapshot(string name) { return new AudioMixerSnapshot { name = name, mixer = this }; }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.Where(g => g.name.Contains(subPath)).ToArray(); }
    }
}
