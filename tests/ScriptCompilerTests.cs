/*
 * One test writes a temporary C# source file, compiles it with
 * ScriptCompiler.CompileScriptFromFile, and steps through the returned script's Execute iterator.
 * It then rewrites the file with broken source and expects compiling to throw
 * InvalidOperationException. It needs no game fixture.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using AAITD.Scripting;

namespace AAITD.Tests
{
    public class ScriptCompilerTests
    {
        [Fact]
        public void AScriptFileCompilesToOneInstanceOfEachScriptAndAFaultyOneFails()
        {
            // A GUID file name keeps this file from clashing with any other file in the temp
            // folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cs");
            File.WriteAllText(file, @"
using System.Collections.Generic;
using AAITD.Scripting;
public class Blink : Script
{
    public override Metadata GetMetadata { get { return new Metadata { Name = ""Blink"" }; } }
    public override IEnumerable<ScriptResponse> Execute()
    {
        yield return new WaitFrames(3);
        yield return Activate(""Other"");
    }
}
public class NotAScript { }
");
            // Assert.Single shows that NotAScript, which does not derive from Script, produced no
            // instance.
            Script script = Assert.Single(ScriptCompiler.CompileScriptFromFile(file));
            Assert.Equal("Blink", script.GetMetadata.Name);
            // ToList runs the iterator to its end, so both yielded steps can be checked.
            var steps = script.Execute().ToList();
            Assert.Equal(3, Assert.IsType<WaitFrames>(steps[0]).Period);
            Assert.Equal("Other", Assert.IsType<ScriptAction>(steps[1]).Target);

            // An unclosed class declaration cannot be compiled.
            File.WriteAllText(file, "public class Broken : AAITD.Scripting.Script {");
            Assert.Throws<InvalidOperationException>(() => ScriptCompiler.CompileScriptFromFile(file));
            File.Delete(file);
        }
    }
}
