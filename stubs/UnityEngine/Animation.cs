// Stand-in for Unity's Mecanim animation (Animator, AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController, AnimationEvent):
// a controller the host builds holds named states with placeholder clips (length, loop, events) and transitions; the Animator
// runs them in time, sends clip events to its object's behaviours by name and calls the state machine behaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorConditionMode { If, IfNot, Greater, Less, Equals, NotEqual }

    /// <summary>A clip event: at time seconds into the clip, functionName is called with the parameter (string, int, float or none).</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public object parameter;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Type[] signature = { typeof(Animator), typeof(AnimatorStateInfo), typeof(int) };

        /// <summary>A fresh copy for one animator, as Unity gives each animator its own behaviours.</summary>
        internal StateMachineBehaviour Copy()
        {
            StateMachineBehaviour copy = (StateMachineBehaviour)CreateInstance(GetType());
            for (Type t = GetType(); t != typeof(StateMachineBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(this));
            return copy;
        }

        /// <summary>Calls a state message by name on the most-derived declaration, private ones included, as Unity's messages are found.</summary>
        internal void Send(string message, Animator animator, AnimatorStateInfo info)
        {
            string key = GetType().FullName + ":" + message;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, signature, null);
                methods[key] = m;
            }
            try { m.Invoke(this, new object[] { animator, info, 0 }); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException, GetType().Name + "." + message); }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            stateName = name;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        /// <summary>Seconds played over the clip length: the whole part counts the loops done.</summary>
        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name) { return stateName != null && (name == stateName || name == "Base Layer." + stateName); }
    }

    public class AnimatorState
    {
        public readonly string name;
        public float length;
        public bool loop;
        /// <summary>The name of a float parameter that multiplies this state's speed, or null.</summary>
        public string speedParameter;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        public AnimatorState(string name, float length, bool loop)
        {
            this.name = name;
            this.length = length;
            this.loop = loop;
        }

        public AnimatorState AddEvent(float time, string functionName, object parameter = null)
        {
            events.Add(new AnimationEvent { time = time, functionName = functionName, parameter = parameter });
            return this;
        }

        /// <summary>Adds a behaviour; each animator running this state gets its own copy of it.</summary>
        public AnimatorState AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            return this;
        }
    }

    internal struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorTransition
    {
        public readonly string destination;
        /// <summary>Whether it waits for the source state's normalized time to reach exitTime (1 = the clip's end).</summary>
        public bool hasExitTime;
        public float exitTime = 1f;
        internal readonly List<AnimatorCondition> conditions = new List<AnimatorCondition>();

        internal AnimatorTransition(string destination) { this.destination = destination; }

        /// <summary>Adds a condition on a parameter (If on a trigger or bool; the others compare a number with the threshold).</summary>
        public AnimatorTransition AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
            return this;
        }
    }

    /// <summary>The state machine the host builds and the prefabs share: states, the default state, transitions.</summary>
    public class RuntimeAnimatorController : Object
    {
        private readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorTransition> anyStateTransitions = new List<AnimatorTransition>();
        /// <summary>The state the animator starts in; the first state added unless set.</summary>
        public string defaultState;

        public AnimatorState AddState(string name, float length, bool loop)
        {
            AnimatorState s = new AnimatorState(name, length, loop);
            states.Add(s);
            if (defaultState == null) defaultState = name;
            return s;
        }

        internal AnimatorState Find(string name) { return states.Find(s => s.name == name); }

        private List<AnimatorTransition> From(string from)
        {
            if (from == null) return anyStateTransitions;
            AnimatorState s = Find(from);
            if (s == null) throw new ArgumentException("No state '" + from + "' in controller '" + name + "'");
            return s.transitions;
        }

        /// <summary>From a state (null = any state) to another when the trigger is set.</summary>
        public AnimatorTransition AddTransition(string from, string to, string trigger)
        {
            return AddTransition(from, to, trigger, AnimatorConditionMode.If, 0f);
        }

        /// <summary>From a state (null = any state) to another when a parameter meets the condition.</summary>
        public AnimatorTransition AddTransition(string from, string to, string parameter, AnimatorConditionMode mode, float threshold)
        {
            AnimatorTransition t = new AnimatorTransition(to).AddCondition(mode, threshold, parameter);
            From(from).Add(t);
            return t;
        }

        /// <summary>From a state to another when its clip ends.</summary>
        public AnimatorTransition AddExitTransition(string from, string to)
        {
            AnimatorTransition t = new AnimatorTransition(to) { hasExitTime = true };
            From(from).Add(t);
            return t;
        }
    }

    /// <summary>Runs a controller's states on its game object. (A MonoBehaviour here so that the player loop updates it.)</summary>
    public class Animator : MonoBehaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly Dictionary<AnimatorState, StateMachineBehaviour[]> ownBehaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
        private AnimatorState current, requested;
        private float time;
        private bool entered, fresh;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                ownBehaviours.Clear();
                Restart();
            }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        /// <summary>Jumps to the state from its start, at the animator's next update (a state the controller lacks is only recorded by name).</summary>
        public void Play(string stateName)
        {
            requested = (m_Controller != null ? m_Controller.Find(stateName) : null) ?? new AnimatorState(stateName, 1f, true);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }

        public void SetTrigger(string name) { parameters[name] = 1f; triggers.Add(name); }
        public void SetBool(string name, bool value) { parameters[name] = value ? 1f : 0f; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(); }

        private AnimatorStateInfo Info()
        {
            if (current == null) return default(AnimatorStateInfo);
            return new AnimatorStateInfo(current.name, current.length > 0f ? time / current.length : 1f, current.length);
        }

        private float Parameter(string name)
        {
            return parameters.TryGetValue(name, out float v) ? v : 0f;
        }

        private void Restart()
        {
            current = m_Controller != null && m_Controller.defaultState != null ? m_Controller.Find(m_Controller.defaultState) : null;
            time = 0f;
            entered = false;
        }

        // An object (re)activated starts over from the default state; its parameters are reset when it stops.
        private void OnEnable() { Restart(); }

        private void OnDisable()
        {
            parameters.Clear();
            triggers.Clear();
        }

        private bool Running { get { return this && isActiveAndEnabled; } }

        private StateMachineBehaviour[] Behaviours(AnimatorState state)
        {
            if (state.behaviours.Count == 0) return new StateMachineBehaviour[0];
            if (!ownBehaviours.TryGetValue(state, out StateMachineBehaviour[] list))
            {
                list = state.behaviours.ConvertAll(b => b.Copy()).ToArray();
                ownBehaviours[state] = list;
            }
            return list;
        }

        private void SendState(string message, AnimatorState state)
        {
            AnimatorStateInfo info = Info();
            foreach (StateMachineBehaviour b in Behaviours(state))
                if (Running) b.Send(message, this, info);
        }

        private void Enter(AnimatorState state)
        {
            if (current != null && entered) SendState("OnStateExit", current);
            current = state;
            time = 0f;
            entered = fresh = true;
            if (Running) SendState("OnStateEnter", state);
        }

        // Animators run after the scripts' Update and coroutines, as in Unity's player loop.
        private void LateUpdate()
        {
            AnimatorState next = requested ?? (entered ? null : current);
            requested = null;
            if (next != null) Enter(next);
            if (current == null || !Running) return;
            AnimatorState state = current;
            float rate = m_Speed * (state.speedParameter != null ? Parameter(state.speedParameter) : 1f);
            float from = time;
            time += Time.deltaTime * rate;
            FireEvents(state, from, time);
            if (!Running || current != state) return;
            SendState("OnStateUpdate", state);
            if (!Running || current != state) return;
            FollowTransition();
        }

        // Sends each clip event whose time was crossed this frame (those at the very start too, on a state's first frame).
        private void FireEvents(AnimatorState state, float from, float to)
        {
            bool first = fresh;
            fresh = false;
            if (state.events.Count == 0 || to < from) return;
            float length = state.length;
            bool looping = state.loop && length > 0f;
            int cycle = looping ? Mathf.FloorToInt(from / length) : 0;
            int lastCycle = looping ? Mathf.FloorToInt(to / length) : 0;
            for (; cycle <= lastCycle; cycle++)
                foreach (AnimationEvent e in state.events.ToArray())
                {
                    float at = cycle * length + e.time;
                    if ((at > from || (first && at >= from)) && at <= to) SendEvent(e);
                    if (!Running || current != state) return;
                }
        }

        private void SendEvent(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                if (mb != this && Running) Engine.CallMessage(mb, e.functionName, e.parameter, e.parameter != null);
        }

        private void FollowTransition()
        {
            float normalized = Info().normalizedTime;
            List<AnimatorTransition> candidates = new List<AnimatorTransition>();
            if (m_Controller != null) candidates.AddRange(m_Controller.anyStateTransitions.FindAll(t => t.destination != current.name));
            candidates.AddRange(current.transitions);
            foreach (AnimatorTransition t in candidates)
            {
                if (t.hasExitTime && normalized < t.exitTime) continue;
                if (!t.conditions.TrueForAll(Holds)) continue;
                foreach (AnimatorCondition c in t.conditions)
                    if (triggers.Remove(c.parameter)) parameters[c.parameter] = 0f;
                AnimatorState target = m_Controller.Find(t.destination);
                if (target == null) Debug.LogWarning("Animator '" + name + "': no state '" + t.destination + "' to go to");
                else Enter(target);
                return;
            }
        }

        private bool Holds(AnimatorCondition c)
        {
            float v = Parameter(c.parameter);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return v != 0f;
                case AnimatorConditionMode.IfNot: return v == 0f;
                case AnimatorConditionMode.Greater: return v > c.threshold;
                case AnimatorConditionMode.Less: return v < c.threshold;
                case AnimatorConditionMode.Equals: return v == c.threshold;
                default: return v != c.threshold;
            }
        }
    }
}
