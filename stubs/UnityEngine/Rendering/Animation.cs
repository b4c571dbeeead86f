// Stand-in for UnityEngine (Unity is not rebuilt here): Animator and legacy Animation keep parameters and play state; nothing is evaluated or posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length;
        public int fullPathHash;
    }

    public class RuntimeAnimatorController : Object { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public int layerCount = 1;

        public bool isInitialized { get { return isActiveAndEnabled; } }

        T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) ? (T)v : default(T); }

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        // A trigger stays set, as no state machine runs to consume it.
        public void SetTrigger(string name) { parameters[name] = true; }

        // The base layer weighs 1 and the others 0 until set.
        public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1 : 0; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        // No state machine runs, so every layer is in an empty state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers, PlayNow = 2 }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float normalizedTime;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;

        public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { name = newName, clip = clip }; }

        // The named state starts at once; there is no queue.
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState s;
            if (!states.TryGetValue(animation, out s)) return null;
            s.enabled = true;
            s.normalizedTime = 0;
            return s;
        }

        // Plays the default clip.
        public bool Play()
        {
            if (clip == null) return false;
            if (!states.ContainsKey(clip.name)) AddClip(clip, clip.name);
            return PlayQueued(clip.name, QueueMode.PlayNow) != null;
        }

        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.normalizedTime = 0; } }
    }
}
