// Stand-in for the namespaces of the ex2D sprite plugin that the game's files open
// (ex2D, ex2D.detail, ex2D.Detail). The game uses no type from them; each holds one empty marker
// so that the namespace exists.
namespace ex2D
{
	internal static class NamespaceMarker { }
}

namespace ex2D.detail
{
	internal static class NamespaceMarker { }
}

namespace ex2D.Detail
{
	internal static class NamespaceMarker { }
}
