/*
 * Runs scripts as coroutines. Each activation wraps a Script in an ActiveScript that holds its
 * enumerator and wait state, and Update steps every running instance once per call. Wait responses
 * park an instance for a count of frames or seconds. ScriptAction responses activate, deactivate,
 * pause or swap other scripts by name, resolved through the static Scripts dictionary that
 * ActivateScript fills. The enumerator is created lazily, so a script's body first runs on the
 * first Update after activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AAITD.Scripting;
using AAITD.Objects;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;

namespace AAITD.Components
{
    public class ScriptComponent : ObjectComponent
    {
        #region Override-Agnostic Scripts
        /// <summary>
        /// One running instance of a Script; the same Script may have several instances in Active
        /// at once.
        /// </summary>
        private class ActiveScript
        {
            public Script Script;
            public IEnumerator<ScriptResponse> Enumerator;
            public ScriptStatus Status = ScriptStatus.Updating;

            /// <summary>
            /// Updating instances step on each update, the two wait states count down Frames or
            /// Seconds, and Paused instances are skipped.
            /// </summary>
            public enum ScriptStatus
            {
                Updating, TimeWait, FrameWait, Paused, 
            }

            public ActiveScript(Script script)
            {
                Script = script;
            }

            // script run data
            public float Seconds = 0;
            public int Frames = 0;
        };
        List<ActiveScript> Active;
        /// <summary>
        /// Keyed by Metadata.Name and static, so a name registered by any component resolves in all
        /// of them, and Wipe on one clears it for all.
        /// </summary>
        public static Dictionary<string, Script> Scripts = new Dictionary<string, Script>();
        #endregion
        #region Constructors
        public ScriptComponent()
        {
            this.Active = new List<ActiveScript>();
        }
        public ScriptComponent(Object2D o)
        {
            this.Active = new List<ActiveScript>();
            this.Container = o;
        }
        #endregion
        #region Update
        public override void Update(float elapsed)
        {
            // Iterates a copy so scripts can add or remove instances while stepping; instances
            // added during this loop first step on the next Update.
            foreach (ActiveScript current in Active.ToList())
            {
                // An instance that an earlier script removed in this update is not stepped.
                if (!Active.Contains(current)) continue;
                switch (current.Status)
                {
                    case ActiveScript.ScriptStatus.Paused:
                        continue;

                    case ActiveScript.ScriptStatus.FrameWait:
                        // Example: WaitFrames with Period 3 counts down to 2 and 1 on the next two
                        // updates and reaches 0 on the third, where the script resumes in that
                        // same update.
                        current.Frames--;
                        if (current.Frames <= 0)
                        {
                            current.Status = ActiveScript.ScriptStatus.Updating;
                        }
                        break;

                    case ActiveScript.ScriptStatus.TimeWait:
                        // Any overshoot past zero is dropped, not carried into the script's next
                        // wait.
                        current.Seconds -= elapsed;
                        if (current.Seconds <= float.Epsilon)
                        {
                            current.Status = ActiveScript.ScriptStatus.Updating;
                        }
                        break;
                }
                // A wait that has just expired falls through to here, so the script resumes in the
                // same update.
                if (current.Status == ActiveScript.ScriptStatus.Updating)
                {
                    UpdateScript(current);
                }
            }

            base.Update(elapsed);
        }

        private void UpdateScript(ActiveScript a)
        {
            if (a.Enumerator == null)
            {
                a.Enumerator = a.Script.Execute().GetEnumerator();
            }
            if (a.Enumerator == null)
            {
                DeactivateScript(a.Script);
                return;
            }

            // Finishing removes every instance of this Script object, not only the one that
            // finished.
            if (!a.Enumerator.MoveNext()) 
            {
                DeactivateScript(a.Script);
                return;
            }
            var current_response = a.Enumerator.Current;
            // A response of any other type leaves the status Updating, so the script steps again
            // on the next update.
            if (current_response is WaitFrames)
            {
                a.Status = ActiveScript.ScriptStatus.FrameWait;
                a.Frames = (current_response as WaitFrames).Period;
            }
            else if (current_response is WaitSeconds)
            {
                a.Status = ActiveScript.ScriptStatus.TimeWait;
                a.Seconds = (current_response as WaitSeconds).Period;
            }
            else if (current_response is ScriptAction)
            {
                ScriptAction action = current_response as ScriptAction;
                switch (action.Action)
                {
                    case ScriptAction.Kind.Activate:
                        // A target name that was never registered makes the dictionary indexer
                        // throw KeyNotFoundException.
                        ActivateScript(Scripts[action.Target]);
                        break;
                    case ScriptAction.Kind.Deactivate:
                        DeactivateScript(Scripts[action.Target]);
                        break;
                    case ScriptAction.Kind.Pause:
                        PauseScript(Scripts[action.Target]);
                        break;
                    // This script is removed before the target is added, so swapping to itself
                    // leaves only the new instance.
                    case ScriptAction.Kind.Swap:
                        DeactivateScript(a.Script);
                        ActivateScript(Scripts[action.Target]);
                        break;
                }
            }
        }

        /// <summary>
        /// The first script registered under a name stays in Scripts; a later one with the same
        /// name still runs but is not registered. Each call adds a new instance, so repeated
        /// activation runs copies side by side.
        /// </summary>
        public void ActivateScript(Script script)
        {
            if (!Scripts.ContainsKey(script.GetMetadata.Name))
            {
                Scripts.Add(script.GetMetadata.Name, script);
            }

            Active.Add(new ActiveScript(script));
        }

        /// <summary>
        /// Removes every instance whose Script is this same object, including paused and waiting
        /// ones.
        /// </summary>
        public void DeactivateScript(Script script)
        {
            Active.RemoveAll((s) => s.Script == script);
        }

        public void Wipe()
        {
            Active.Clear();
            Scripts.Clear();
        }

        /// <summary>
        /// Marks every instance of the script Paused; Update then skips them until they are
        /// removed.
        /// </summary>
        public void PauseScript(Script script)
        {
            IEnumerable<ActiveScript> instances = from s in Active where s.Script == script select s;
            foreach (ActiveScript active in instances)
            {
                active.Status = ActiveScript.ScriptStatus.Paused;
            }
        }

        private void HandleScriptCall(Script script, IEnumerator<ScriptResponse> response)
        {
            this.Active.Add(new ActiveScript(script)
            {
                Enumerator = response
            });
        }
        #endregion
    }
}
