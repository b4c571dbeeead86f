// Stand-in for UnityEngine (Unity is not rebuilt here): Animator and legacy Animation keep parameters and play state; a trigger
// enters the state the scene set for it and calls that state's behaviours; nothing is evaluated or posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length;
        public int fullPathHash;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // A state of the scene's controller: its clip length and the behaviours placed on it.
    public class AnimatorState
    {
        public float length;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class Animator : Behaviour
    {
        // The states of the base layer, each under the name of the trigger that leads into it.
        public readonly Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
        AnimatorStateInfo current;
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
        // A trigger with a state enters it at once and is used up; any other trigger stays set.
        public void SetTrigger(string name)
        {
            AnimatorState state;
            if (!states.TryGetValue(name, out state)) { parameters[name] = true; return; }
            current = new AnimatorStateInfo { length = state.length };
            foreach (StateMachineBehaviour b in state.behaviours) b.OnStateEnter(this, current, 0);
        }

        // The base layer weighs 1 and the others 0 until set.
        public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1 : 0; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        // The base layer is in the state its last trigger entered; other layers are in an empty state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return layerIndex == 0 ? current : new AnimatorStateInfo(); }
    }

    public enum WrapMode { Clamp = 1 }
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
