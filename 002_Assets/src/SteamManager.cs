/*
 * Holds a single static Initialized flag; nothing here sets it.
 */
using UnityEngine;

public class SteamManager
{
	static public bool Initialized { get; set; }
}
