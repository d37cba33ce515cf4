// Stand-in for Unity engine namespaces that the client names only in using directives (UnityEngine.Assertions,
// UnityEngine.Networking, UnityEngine.Experimental.UIElements): nothing of them is used, each holds one internal marker.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Experimental.UIElements
{
    internal static class NamespaceMarker { }
}
