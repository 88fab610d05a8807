// Stand-in for small UnityEngine enums (Unity engine): TextAnchor, DepthTextureMode,
// FullScreenMovieControlMode, with the values the game's scripts name.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft
	}

	public enum DepthTextureMode
	{
		None,
		Depth
	}

	public enum FullScreenMovieControlMode
	{
		Hidden
	}
}
