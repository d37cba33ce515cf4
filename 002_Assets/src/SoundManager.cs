/*
 * Plays and stops inspector-configured sounds by name, with separate music and effects switches
 * stored in PPrefs. Start indexes the tuples by name and reapplies the stored switches. Each
 * tuple's isPlaying flag records that a sound is wanted, so a switch turned back on can resume it.
 * Game music picks a random "Game" track, and Update picks another when it ends. Stop fades a
 * sound out over half a second before stopping it.
 */
using _GarvoVoLibs;
using Assets._GarvoVoSharedScripts.UI.MenuScreen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    /// <summary>
    /// Number of tracks named Game0 up to Game(n-1); Random.Range with int bounds excludes the top,
    /// so 3 yields 0, 1 or 2.
    /// </summary>
    [SerializeField]
    private int gameMusicAmount;

    [SerializeField]
    private SoundTuple[] soundTuples;

    [SerializeField]
    private AudioSource[] sources;

    /// <summary>
    /// Built in Start; with duplicate names the later tuple wins.
    /// </summary>
    private Dictionary<string, SoundTuple> soundTupleDict = new Dictionary<string, SoundTuple>();

    /// <summary>
    /// Starts at 0, so the first StartPlayingGameMusic stops "Game0" before choosing.
    /// </summary>
    private int currentgameMusicIndex;
    private bool playingGameMusic;

    [ContextMenu("SetDefaultValues")]
    public void SetDefaultValues()
    {
        // Rebuilds one tuple per source, naming it after the source's GameObject and typing it
        // Music when that name starts with Theme or Game, otherwise FX.
        soundTuples = new SoundTuple[sources.Length];

        for (int i = 0; i < soundTuples.Length; i++)
        {
            SoundTuple t = new SoundTuple();
            t.Source = sources[i];
            t.Volume = t.Source.volume;
            t.Name = t.Source.gameObject.name;
            t.Type = SountType.FX;
            if (t.Name.StartsWith("Theme") || t.Name.StartsWith("Game"))
                t.Type = SountType.Music;
            soundTuples[i] = t;
        }
    }

    private static bool instanceTaken = false;

    public void Start()
    {
        // A later instance destroys its GameObject, but Destroy is deferred and the rest of Start
        // still runs for it.
        if (instanceTaken)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instanceTaken = true;
        }

        foreach (var s in soundTuples)
        {
            soundTupleDict[s.Name] = s;
        }


        TogglePlayMusic(PlayMusic);
        TogglePlaySoundFX(PlaySoundFX);
    }


    public bool PlayMusic
    {
        get
        {
            // Missing keys default to 1, so both switches start on.
            return PPrefs.GetInt("PlayMusic", 1) == 1;
        }
        set
        {
            var intVal = value ? 1 : 0;
            PPrefs.SetInt("PlayMusic", intVal);
        }
    }

    public bool PlaySoundFX
    {
        get
        {
            return PPrefs.GetInt("PlaySoundFX", 1) == 1;
        }
        set
        {
            var intVal = value ? 1 : 0;
            PPrefs.SetInt("PlaySoundFX", intVal);
        }
    }


    public void ToggleCreditsSound(bool on)
    {
        if (!soundTupleDict.ContainsKey("Credits"))
            return;

        if (on)
        {
            Play("Credits");
            Stop("Theme");
        }
        else
        {
            // Theme is restored only when Credits had been flagged as playing.
            if (soundTupleDict["Credits"].isPlaying)
            {
                Stop("Credits");
                Play("Theme");
            }
        }
    }

    public void StartPlayingGameMusic()
    {
        playingGameMusic = true;
        this.Stop("Game" + currentgameMusicIndex);
        // The new index may equal the old one.
        currentgameMusicIndex = UnityEngine.Random.Range(0, gameMusicAmount);
        Play("Game" + currentgameMusicIndex);
    }

    public void StopPlayingGameMusic()
    {
        this.Stop("Game" + currentgameMusicIndex);
        playingGameMusic = false;
    }

	void Update()
	{
		if(playingGameMusic && PlayMusic)
		{
			// Restarts game music with a fresh pick once the current track's source has stopped.
			if(soundTupleDict.ContainsKey("Game"+currentgameMusicIndex)
				&& !soundTupleDict["Game"+currentgameMusicIndex].Source.isPlaying)
			{
				StartPlayingGameMusic();
			
			}
		}
	}

    public void Play(string SoundName)
    {
        Play(SoundName, false);
    }

    public void Play(string SoundName, bool checkifplaying)
    {
        if (!soundTupleDict.ContainsKey(SoundName))
        {
            Db.LogWarning("Sound not found: " + SoundName);
            return;
        }

        SoundTuple t = soundTupleDict[SoundName];

        if (checkifplaying && t.Source.isPlaying)
        {
            t.isPlaying = true;
            return;
        }

        // Music and looping effects are flagged even while their switch is off, so turning the
        // switch on later starts them; one-shot effects are never flagged and restart on every
        // call.
        if (t.Type == SountType.Music)
        {
            t.isPlaying = true;
            if (PlayMusic == true && t.Source.isPlaying == false)
                t.Source.Play();
        }
        else if (t.Type == SountType.FX)
        {
            if (t.Source.loop == true)
            {
                t.isPlaying = true;
                if (PlaySoundFX == true && t.Source.isPlaying == false)
                    t.Source.Play();
            }
            else
            {
                if (PlaySoundFX == true)
                    t.Source.Play();
            }
        }
        else
        {
            // Other types, including NoMusic_FX, play regardless of the switches, which govern
            // their volume instead.
            t.Source.Play();
        }
    }


    public void Stop(string SoundName)
    {
        try
        {
            if (!soundTupleDict.ContainsKey(SoundName))
            {
                Db.LogWarning("Sound not found: " + SoundName);
                return;
            }

            SoundTuple t = soundTupleDict[SoundName];
            StartCoroutine(FadeOut(t, 0.5f));
            // Cleared at once while the fade still runs, so the toggles will not resume it.
            t.isPlaying = false;
        }
        catch (Exception e)
        {
            Db.LogError("An exception in SoundManager.Stop catched. SoundName: " + SoundName + " Exception: " + e);
        }
    }

    public static IEnumerator FadeOut(SoundTuple tuple, float FadeTime)
    {
        float startVolume = tuple.Source.volume;
        // Linear fade: with startVolume 0.8, FadeTime 0.5 and 0.02 s frames, each step removes
        // 0.032 and reaches zero after about 25 frames; the volume is then reset to the tuple's
        // configured level.
        while (tuple.Source.volume > 0)
        {
            tuple.Source.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }

        tuple.Source.Stop();
        tuple.Source.volume = tuple.Volume;
    }



    public void TogglePlayMusic(bool value)
    {
        PlayMusic = value;

        foreach (var element in soundTuples)
        {
            if (element.Type == SountType.Music)
            {
                // Off mutes and stops music; on restores its volume and resumes only tracks
                // flagged as playing.
                if (!value)
                {
                    element.Source.volume = 0;
                    element.Source.Stop();
                }
                else
                {
                    element.Source.volume = element.Volume;

                    if (element.isPlaying && element.Source.isPlaying == false)
                        element.Source.Play();
                }
            }
            else if (element.Type == SountType.NoMusic_FX)
            {
                // NoMusic_FX sounds are audible only while music is off and effects are on.
                if (!value)
                {
                    if (PlaySoundFX)
                        element.Source.volume = element.Volume;
                    else
                        element.Source.volume = 0;
                }
                else
                {
                    element.Source.volume = 0;
                }
            }
        }
    }

    public void TogglePlaySoundFX(bool value)
    {
        PlaySoundFX = value;

        foreach (var element in soundTuples)
        {
            if (element.Type == SountType.FX || element.Type == SountType.NoMusic_FX)
            {
                if (!value)
                {
                    element.Source.volume = 0;
                    element.Source.Stop();
                }
                else
                {
                    if (element.Type == SountType.NoMusic_FX){
                        if (!PlayMusic){
                            element.Source.volume = element.Volume;
                        }
                        else{
                            element.Source.volume = 0;
                        }
                    }
                    else
                    element.Source.volume = element.Volume;

                    // Flagged sounds and those set to play on awake resume when effects are
                    // switched back on.
                    bool play = element.isPlaying || element.Source.playOnAwake;

                    if (play)
                    {
                        if (element.Source.isPlaying == false)
                            element.Source.Play();
                    }
                }
            }
        }
    }

    public void PlayIfDone(string name)
    {
        if (soundTupleDict.ContainsKey(name))
        {
            // Unlike Play, an unknown name is ignored without a warning.
            if (soundTupleDict[name].Source.isPlaying == false)
                Play(name);
        }
    }

    public void StopAllSounds()
    {
        foreach (var element in soundTuples)
        {
            // Stops immediately with no fade and clears every flag, so neither switch will resume
            // these sounds.
            element.Source.Stop();

            element.isPlaying = false;
        }
    }

    public void FadeMusicToVolume(float volume)
    {
        string gameMusicName = "Game" + currentgameMusicIndex;
        // The dictionary indexer throws if the current game track has no tuple; the volume tween
        // lasts half a second.
        SoundTuple t = soundTupleDict[gameMusicName];
        Go.to(t.Source, 0.5f, new GoTweenConfig().floatProp("volume", volume));
    }
}
