// Stand-in for two namespaces that the game's files open with `using` but take no type from:
// GJ_DATA (a data library: BuildingRoad, R_COBuild, R_COCharm) and NorteNia.GameJolt (a library:
// PlayerLeaderboards). A namespace exists only through a type in it, so each holds an empty one.
namespace GJ_DATA
{
	internal static class Namespace
	{
	}
}

namespace NorteNia.GameJolt
{
	internal static class Namespace
	{
	}
}
