using UnityEngine;
using Zenject;

public class SteamManager
{
	static public bool Initialized { get; set; }
}
