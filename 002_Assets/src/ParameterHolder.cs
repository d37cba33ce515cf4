/*
 * Scene-wide settings component holding inspector-set flags, tuning values and service endpoints,
 * plus a few static helpers. Awake runs the base singleton setup and then instantiates a
 * dispatcher prefab loaded from Resources.
 */
using System;
using UnityEngine;

[ScriptOrder(-100)]
public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    public bool   DebugBuild = true;
    public bool   IsDRARINIX;

    public float  DragTriggerDist = 0.5f;

    public Vector2 DragDisplacement = new Vector2(0, 0.1f);

    public int DLCVersion = 1;
    public int NewGamesVersion = 1;
    public const string BuildTmeStampFileName = "buildtimestamp";

    public bool   UseParentalLock;
    public bool   ParentalLockOn;
    
    public float  GUIMovementDuration;

	public Color BadgeActiveColor;
	public Color BadgeInactiveColor;

	public string Prefix;
	
	public string[] AINames;
	
	public string ProtectorMainKey;
	public string ProtectorBundle;
	public string[] AIDifficulties;

	public bool   IsAsmodee;
    public bool IsddNetVNext;

    //netplayer stuff
    public string GameHub;
    public string TokenEndpoint;
    public string ClientId;
    public string ClientSecret;
    public string GameApi;
    public string BaseUrl;

    public void Awake()
    {
        base.Awake();

        GameObject go = Instantiate(Resources.Load("UnityMainThreadDispatcher", typeof(GameObject))) as GameObject;
        // The clone is renamed so it does not carry Unity's "(Clone)" suffix.
        go.name = "UnityMainThreadDispatcher";
    }

    static public string TrimAIName(string name)
    {
        // Cuts at the first '(' and one character before it, so "Bob (Easy)" becomes "Bob",
        // dropping the separating space.
        if (name.IndexOf('(') > -1)
        {
            return name.Substring(0, name.IndexOf('(') - 1); //hack for lazy designers
        }
        return name;
    }

	static public bool	IsDebugBuild()
	{
		// With no instance yet in the scene, callers are treated as running a debug build.
		if (zfMonoBehaviourSingleton<ParameterHolder>.instance != null)
			return instance.DebugBuild;
		else 
			return true;
	}

	public string	GetStandardAvatarName()
	{
		// For example, a Prefix of "Abc" yields "abc_std".
		return (Prefix + "_STD").ToLower();
	}

	public string BuildTime()
	{
		// The literal text "null" is returned when no build-stamp text asset is present.
		string buildTime = "null";
		TextAsset stampFile = (TextAsset)Resources.Load(BuildTmeStampFileName, typeof(TextAsset));
		if (stampFile != null)
		{
			buildTime = stampFile.text;
		}
		return buildTime;
	}
}
