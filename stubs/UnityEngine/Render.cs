// Stand-in for the game engine's camera, renderer and animation components, written from what
// the scripts call; nothing is drawn, it is not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material own;
        public Material material { get => own ??= new Material(); set => own = value; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => throw new NotImplementedException();
        public Ray ScreenPointToRay(Vector3 position) => throw new NotImplementedException();
        public Vector3 WorldToScreenPoint(Vector3 position) => throw new NotImplementedException();
    }

    public enum AnimationBlendMode { Blend, Additive }

    public class AnimationState
    {
        public float speed = 1, normalizedTime, weight = 1;
        public bool enabled;
        public int layer;
        public AnimationBlendMode blendMode;
    }

    public class Animation : Behaviour
    {
        public AnimationState this[string name] => throw new NotImplementedException();
        public void CrossFade(string animation) => throw new NotImplementedException();
        internal static void Step() { }
    }
}
