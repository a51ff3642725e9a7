// Stand-in for UnityEngine.Purchasing.Security (Unity IAP receipt validation): the game only imports the
// namespace, so it holds nothing but this marker.
namespace UnityEngine.Purchasing.Security
{
    internal static class NamespaceMarker
    {
    }
}
