// Stand-in for BackEnd (the "The Backend" server SDK): the game only imports the namespace and calls nothing,
// so the namespace holds one empty internal class to exist.
namespace BackEnd
{
    internal static class BackendStandIn
    {
    }
}
