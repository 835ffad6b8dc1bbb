// Stand-in for namespaces the code imports but never uses: UnityEngine.UI and SimpleJSON.
namespace UnityEngine.UI
{
    internal static class NamespaceAnchor
    {
    }
}

namespace SimpleJSON
{
    internal static class NamespaceAnchor
    {
    }
}
