// Stand-in for libraries the game's scripts import but never use: only their namespaces exist.
namespace iBoxDB.LocalServer
{
    internal static class NamespacePlaceholder { }
}

namespace I2.Loc
{
    internal static class NamespacePlaceholder { }
}

namespace SimpleJSON
{
    internal static class NamespacePlaceholder { }
}

namespace Proyecto26
{
    internal static class NamespacePlaceholder { }
}

namespace Completed
{
    internal static class NamespacePlaceholder { }
}

namespace DalneNex
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.UI
{
    internal static class NamespacePlaceholder { }
}
