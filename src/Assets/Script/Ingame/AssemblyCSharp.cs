// UISinglePin100Play 가 가져다 쓰는 네임스페이스.
namespace AssemblyCSharp
{
    internal static class AssemblyNamespace
    {
    }
}
