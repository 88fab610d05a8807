// Stand-in for InControl.SingletonMonoBehavior<T> (InControl plug-in): the base of TouchManager.
using UnityEngine;

namespace InControl
{
	public abstract class SingletonMonoBehavior<T> : MonoBehaviour where T : MonoBehaviour
	{
	}
}
