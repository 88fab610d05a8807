// Stand-in for the Rewired input plug-in (namespace only): menuScript.cs imports `Rewired` but uses
// nothing from it; one type makes the namespace exist.
namespace Rewired
{
	internal static class NamespacePlaceholder
	{
	}
}
