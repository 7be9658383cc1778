// Stand-in for System.CodeDom's CompilerParameters: the Roslyn compile needs no settings.
namespace System.CodeDom.Compiler
{
    public class CompilerParameters
    {
    }
}
