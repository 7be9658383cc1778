// Stand-in for System.CodeDom's compiler (CodeDomProvider, CompilerParameters, CompilerResults),
// whose C# provider compiles nothing on .NET: the files go to Roslyn, compiled against the
// assemblies that the CompilerParameters reference.
using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace System.CodeDom.Compiler
{
    public class CodeDomProvider
    {
        public static CodeDomProvider CreateProvider(string language)
        {
            return new CodeDomProvider();
        }

        public CompilerResults CompileAssemblyFromFile(CompilerParameters options, params string[] fileNames)
        {
            var trees = fileNames.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), path: f));
            var references = options.ReferencedAssemblies.Cast<string>()
                .Select(path => MetadataReference.CreateFromFile(path));
            var compilation = CSharpCompilation.Create(Path.GetRandomFileName(), trees, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            using (var image = new MemoryStream())
            {
                var result = compilation.Emit(image);
                return new CompilerResults(result.Success ? image.ToArray() : null,
                    string.Join(Environment.NewLine, result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
            }
        }
    }
}
