// Stand-in for UnityEngine.Networking: the game imports it but sends its requests through WWW.
namespace UnityEngine.Networking
{
    internal static class NamespacePlaceholder { }
}
