// Stand-in for the UnityEngine.UI namespace (Unity UI): the game only names the namespace in `using`
// lines, so one placeholder type keeps it in existence.
namespace UnityEngine.UI
{
	public static class NamespacePlaceholder { }
}
