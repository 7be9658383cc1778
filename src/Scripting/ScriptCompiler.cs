/*
 * Compiles a C# source file at run time with CodeDom and returns one new instance of every type in
 * it that derives from Script. The compiled code can reference any non-dynamic loaded assembly
 * that has a file on disk.
 */
using Microsoft.CSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace AAITD.Scripting
{
    public static class ScriptCompiler
    {
        public static List<Script> CompileScriptFromFile(string filename)
        {
            CodeDomProvider p = CodeDomProvider.CreateProvider("CSharp");
            CompilerParameters cp = new CompilerParameters();
            // Scripts build against the game, MonoGame and the framework, as loaded now.
            foreach (System.Reflection.Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                if (!loaded.IsDynamic && loaded.Location != "")
                    cp.ReferencedAssemblies.Add(loaded.Location);
            CompilerResults cr = p.CompileAssemblyFromFile(cp, filename);
            System.Reflection.Assembly a = cr.CompiledAssembly;
            List<Script> scripts = new List<Script>();
            foreach (Type t in a.GetTypes())
            {
                if (t.IsSubclassOf(typeof(Script)))
                {
                    // Each such type needs a public parameterless constructor; otherwise
                    // GetConstructor returns null and the Invoke call throws.
                    Script asScipt = t.GetConstructor(Type.EmptyTypes).Invoke(null) as Script;
                    scripts.Add(asScipt);
                }
            }
            return scripts;
        }
    }
}
