// Stand-in for System.CodeDom's CompilerResults: holds what Roslyn built, or its errors.
using System.Reflection;

namespace System.CodeDom.Compiler
{
    public class CompilerResults
    {
        readonly byte[] image;
        readonly string errors;
        Assembly assembly;

        public CompilerResults(byte[] image, string errors)
        {
            this.image = image;
            this.errors = errors;
        }

        /// <summary>
        /// The compiled assembly, loaded on first use; throws when the compile failed.
        /// </summary>
        public Assembly CompiledAssembly
        {
            get
            {
                if (image == null)
                    throw new InvalidOperationException(errors);
                return assembly ?? (assembly = Assembly.Load(image));
            }
        }
    }
}
