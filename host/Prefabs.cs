using UnityEngine;

namespace FinalSpike.Host
{
    /// <summary>
    /// The prefabs, built in code and registered under the paths the scripts load.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/OneShotAudio", () =>
            {
                GameObject go = Build.Obj("OneShotAudio");
                go.AddComponent<AudioSource>();
                go.AddComponent<OneShotAudioScript>();
                return go;
            });
        }
    }
}
