/*
 * Serializable inspector record linking an AudioSource to a lookup name, a sound category, a
 * configured volume and a runtime playing flag.
 */
using System;
using UnityEngine;

namespace Assets._GarvoVoSharedScripts.UI.MenuScreen
{
    [Serializable]
    public class SoundTuple
    {
        public AudioSource Source;
        public string Name;
        public SountType Type;
        [HideInInspector]
        public bool isPlaying;
        public float Volume = 1f;
    }
}
