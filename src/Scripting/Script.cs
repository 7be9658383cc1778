/*
 * Defines a script as a coroutine: Execute yields ScriptResponse values that a ScriptComponent
 * acts on. The static Activate, Deactivate, Pause and Swap helpers build ScriptAction responses
 * that name another script by its Metadata.Name. LambdaScript wraps a delegate so a script can be
 * written inline.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AAITD.Scripting
{
    public abstract class Script
    {
        public virtual IEnumerable<ScriptResponse> OnObjectCreate()
        {
            yield break;
        }

        public virtual IEnumerable<ScriptResponse> OnGameStateTransition(GameState old, GameState next)
        {
            yield break;
        }

        public ScriptState Global()
        {
            // Returns null when the state on top is not a ScriptState.
            return GlobalStateManager.Peek() as ScriptState;
        }

        public abstract IEnumerable<ScriptResponse> Execute();

        public abstract Metadata GetMetadata { get; }

        public static ScriptAction Activate(string script)
        {
            return new ScriptAction(ScriptAction.Kind.Activate, script);
        }
        public static ScriptAction Deactivate(string script)
        {
            return new ScriptAction(ScriptAction.Kind.Deactivate, script);
        }
        public static ScriptAction Pause(string script)
        {
            return new ScriptAction(ScriptAction.Kind.Pause, script);
        }
        public static ScriptAction Swap(string script)
        {
            return new ScriptAction(ScriptAction.Kind.Swap, script);
        }

        internal bool HasBeenInitialized = false;

        public struct Metadata
        {
            public string Name;
            public string Author;
            public string Version;
        }
    }

    public class LambdaScript : ObjectScript
    {
        public LambdaScript(Func<IEnumerable<ScriptResponse>> exec)
        {
            this.e = exec;
        }
        public override Metadata GetMetadata
        {
            // Every LambdaScript shares this name, so only the first one registered can be looked
            // up as a target.
            get { return new Metadata() { Name = "LambdaScript" }; }
        }

        public override IEnumerable<ScriptResponse> Execute()
        {
            // The delegate is called on the first MoveNext, not when Execute is called; a null
            // delegate yields nothing, so the script ends on its first step.
            if (e != null)
                foreach (var response in e())
                    yield return response;
        }

        private Func<IEnumerable<ScriptResponse>> e;
    }
}
