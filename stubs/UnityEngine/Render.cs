// Part of the stand-in for the old game engine: its camera, renderer and animation components,
// written from what the game scripts call; nothing is drawn and it is not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        Material own;
        /// <summary>The material the renderer starts from; a clone copies this reference.</summary>
        public Material sharedMaterial;

        /// <summary>This renderer's own material: on first use a copy of sharedMaterial, so colouring one clone leaves the others alone.</summary>
        public Material material
        {
            get
            {
                if (own == null) sharedMaterial = own = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return own;
            }
            set { own = value; sharedMaterial = value; }
        }
    }

    /// <summary>
    /// A perspective camera at its transform, looking along rotation * forward (x right, y up,
    /// z forward), fieldOfView degrees high, over the whole Screen. Screen points are pixels with
    /// y growing up from the bottom, as Input.mousePosition gives them.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The enabled Camera on the live, active object tagged "MainCamera"; null if none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Live)
                {
                    if (!go.active || go.destroyed || go.tag != "MainCamera") continue;
                    foreach (var c in go.components)
                        if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                }
                return null;
            }
        }

        Quaternion Rotation()
        {
            var q = transform.rotation;
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>The ray from the camera's position through that pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = TanHalf;
            float x = (2 * position.x / Screen.width - 1) * t * Aspect, y = (2 * position.y / Screen.height - 1) * t;
            return new Ray(transform.position, Rotation() * new Vector3(x, y, 1));
        }

        /// <summary>The pixel (x, y up) a world point shows at; z is its depth along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var q = Rotation();
            var local = new Quaternion(-q.x, -q.y, -q.z, q.w) * (position - transform.position);
            float z = local.z, t = TanHalf;
            float depth = Math.Abs(z) < 1e-6f ? (z < 0 ? -1e-6f : 1e-6f) : z;
            return new Vector3((local.x / (depth * t * Aspect) + 1) * Screen.width / 2,
                               (local.y / (depth * t) + 1) * Screen.height / 2, z);
        }
    }

    public enum AnimationBlendMode { Blend, Additive }

    public class AnimationState
    {
        public float speed = 1, normalizedTime, weight = 1;
        public bool enabled;
        public int layer;
        public AnimationBlendMode blendMode;
        public string name;
        /// <summary>Seconds the clip lasts at speed 1.</summary>
        public float length;
        public float time { get => normalizedTime * length; set => normalizedTime = length > 0 ? value / length : 0; }
    }

    /// <summary>
    /// Clips by name. A playing (enabled) state's normalizedTime grows by deltaTime * speed / length
    /// each frame and is not wrapped, so it passes 1 once the clip has run through.
    /// </summary>
    public class Animation : Behaviour
    {
        // Public arrays, so Instantiate copies the clips; the states are made per instance.
        public string[] clipNames = new string[0];
        public float[] clipLengths = new float[0];
        List<AnimationState> states;

        /// <summary>Host side (Levels.cs): gives the component a clip of that name and length in seconds.</summary>
        public void AddClip(string name, float length)
        {
            if (length <= 0) throw new ArgumentException("clip length must be positive", nameof(length));
            int i = Array.IndexOf(clipNames, name);
            if (i < 0)
            {
                Array.Resize(ref clipNames, clipNames.Length + 1);
                Array.Resize(ref clipLengths, clipLengths.Length + 1);
                i = clipNames.Length - 1;
                clipNames[i] = name;
            }
            clipLengths[i] = length;
            if (states == null) return;
            var s = this[name];
            if (s == null) states.Add(new AnimationState { name = name, length = length });
            else s.length = length;
        }

        List<AnimationState> States()
        {
            if (states == null)
            {
                states = new List<AnimationState>();
                for (int i = 0; i < clipNames.Length; i++)
                    states.Add(new AnimationState { name = clipNames[i], length = clipLengths[i] });
            }
            return states;
        }

        /// <summary>The clip's state, or null for a name the component does not have.</summary>
        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in States()) if (s.name == name) return s;
                return null;
            }
        }

        /// <summary>Plays the clip: enables it (from 0 if it was not playing) and stops the other clips on its layer.</summary>
        public void CrossFade(string animation)
        {
            var state = this[animation];
            if (state == null) return;
            foreach (var s in States())
                if (s != state && s.layer == state.layer) s.enabled = false;
            if (!state.enabled) { state.normalizedTime = 0; state.enabled = true; }
            state.weight = 1;
        }

        public bool IsPlaying(string name) => this[name]?.enabled == true;

        /// <summary>Once a frame, after LateUpdate: advances every playing state of the live, enabled Animations.</summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var go in Engine.Live)
            {
                if (!go.active || go.destroyed) continue;
                foreach (var c in go.components)
                {
                    if (!(c is Animation an) || !an.enabled || an.destroyed || an.states == null) continue;
                    foreach (var s in an.states)
                        if (s.enabled) s.normalizedTime += dt * s.speed / s.length;
                }
            }
        }
    }
}
