using UnityEngine;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// The scenes of DOTween's two example scripts.
    /// </summary>
    public static class Examples
    {
        public static void Basics()
        {
            Transform cubeA = Host.Build.Obj("cubeA", null, -3, 0).transform;
            Transform cubeB = Host.Build.Obj("cubeB", null, 3, 0).transform;
            Host.Build.Obj("Basics").AddComponent<global::Basics>().With(b => { b.cubeA = cubeA; b.cubeB = cubeB; });
        }

        public static void Sequences()
        {
            Transform cube = Host.Build.Obj("Cube").transform;
            Host.Build.Obj("Sequences").AddComponent<global::Sequences>().target = cube;
        }
    }
}
