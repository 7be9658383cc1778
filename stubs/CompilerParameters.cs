// Stand-in for System.CodeDom's CompilerParameters: the assemblies a compile references.
using System.Collections.Specialized;

namespace System.CodeDom.Compiler
{
    public class CompilerParameters
    {
        /// <summary>
        /// Paths of the assemblies the compiled files are built against.
        /// </summary>
        public StringCollection ReferencedAssemblies { get; } = new StringCollection();
    }
}
