/*
 * Plain data classes sharing the ScriptResponse base: WaitSeconds carries a float period,
 * WaitFrames an integer one, and ScriptAction an action kind with an optional target string.
 */
using System;

namespace AAITD.Scripting
{
    public class ScriptResponse
    {
        public ScriptResponse()
        {
        }
    }

    public class WaitSeconds : ScriptResponse
    {
        public float Period;

        public WaitSeconds(float period) : base()
        {
            Period = period;
        }
    }

    /// <summary>
    /// Same shape as WaitSeconds but counts whole frames.
    /// </summary>
    public class WaitFrames : ScriptResponse
    {
        public int Period;

        public WaitFrames(int period) : base()
        {
            Period = period;
        }
    }

    public class ScriptAction : ScriptResponse
    {
        public enum Kind
        {
            Activate,
            Deactivate,
            Swap,
            Pause,
        }

        public Kind Action;
        public string Target;

        /// <summary>
        /// Leaves Target null; the two-argument constructor sets it.
        /// </summary>
        public ScriptAction(Kind action) : base()
        {
            Action = action;
        }

        public ScriptAction(Kind action, string target) : base()
        {
            Action = action;
            Target = target;
        }
    }
}
