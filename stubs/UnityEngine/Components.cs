// Stand-in for Unity's built-in components: renderers, Animator, AudioSource, Camera, Canvas,
// CanvasGroup and ParticleSystem hold their values and draw nothing; AudioSource.Play prints a line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetPositions(Vector3[] newPositions) { positions = (Vector3[])newPositions.Clone(); }
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public MinMaxGradient startColor = new MinMaxGradient(Color.white);
        public MinMaxGradient lifetimeColor = new MinMaxGradient(Color.white);

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration => system.duration;
            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        // Stand-in: the last state played and the parameters set, for the host to read.
        [NonSerialized] public string playedState;
        [NonSerialized] public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Play(string stateName) { playedState = stateName; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public static int StringToHash(string name) { return name.GetHashCode(); }
        /// <summary>
        /// Ignores layerIndex and looks only at the controller's state names, unlike Unity, which
        /// checks the state on the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return runtimeAnimatorController != null && runtimeAnimatorController.stateNames.Exists(s => StringToHash(s) == stateID);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[sound] " + (clip != null ? clip.name : "(no clip)"));
        }

        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Always uses the orthographic formula and the camera's position alone, so a perspective
        /// or rotated camera gives results unlike Unity, which projects through the camera's full
        /// view and transform.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}
