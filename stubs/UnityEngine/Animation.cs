// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimationClip: the Animator runs no state machine; it keeps the state it was told to play and its parameters, and clips keep their curves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_controller;
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set => m_controller = value; }

        // The state last started by Play (stand-in only).
        public string CurrentState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
        }

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] m_clips;

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            m_clips = clips;
        }

        public AnimationClip[] animationClips => (AnimationClip[])m_clips.Clone();
    }

    public sealed class AnimationClip : Object
    {
        private readonly Dictionary<(string, Type, string), AnimationCurve> m_curves = new Dictionary<(string, Type, string), AnimationCurve>();

        // The curve is copied in; a null curve removes the binding.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve == null)
            {
                m_curves.Remove((relativePath, type, propertyName));
            }
            else
            {
                m_curves[(relativePath, type, propertyName)] = new AnimationCurve(curve.keys);
            }
        }

        // Stand-in only: the curve bound to a path, component type and property, or null.
        public AnimationCurve GetCurve(string relativePath, Type type, string propertyName)
        {
            return m_curves.TryGetValue((relativePath, type, propertyName), out AnimationCurve curve) ? curve : null;
        }
    }
}
