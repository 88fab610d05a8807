// Stand-in for the tk2dRuntime.TileMap namespace (2D Toolkit plug-in's tile maps): the game only
// names it in a using directive, so it holds one empty type to exist.
namespace tk2dRuntime.TileMap
{
	public static class TileMapPlaceholder { }
}
