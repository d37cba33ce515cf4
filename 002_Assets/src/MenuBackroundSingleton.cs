/*
 * A component with no members of its own; all of its behaviour comes from its
 * zfMonoBehaviourSingleton base.
 */
using UnityEngine;

public class MenuBackroundSingleton : zfMonoBehaviourSingleton<MenuBackroundSingleton>
{
}
