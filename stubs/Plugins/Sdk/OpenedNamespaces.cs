// Stand-in for three namespaces that the game's files open with `using` but take no type from:
// GJ_DATA (a data library: BuildingRoad, R_COBuild, R_COCharm), NorteNia.GameJolt (a library:
// leaderboards.2) and Any.RepSys (the video ad plugin: VideoOfferSystem, VO_UnityAds,
// VO_SuperSonic). A namespace exists only through a type in it, so each holds an empty one.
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

namespace Any.RepSys
{
	internal static class Namespace
	{
	}
}
