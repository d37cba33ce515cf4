/*
 * An empty singleton component type deriving from zfMonoBehaviourSingleton, with no members of its
 * own.
 */
using UnityEngine;

namespace Assets.Scripts.Shared
{
	public class MovementLayerManager : zfMonoBehaviourSingleton<MovementLayerManager>
	{
	}
}
