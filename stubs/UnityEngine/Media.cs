// A plain stand-in for the Unity engine (see README): sound, effects, looks and UI keep the state that the scripts
// read and write; nothing is played or drawn. A sound that does not loop ends once its clip's length has played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>A blank clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float pitch = 1;
        [SerializeField] float _volume = 1;
        bool playing;
        float played;

        public float volume { get => _volume; set => _volume = Math.Clamp(value, 0f, 1f); }
        public bool isPlaying => playing;
        public void Play() { playing = true; played = 0; }
        public void Stop() => playing = false;

        internal override void Begin() { if (playOnAwake) Play(); }
        internal void Advance(float dt)
        {
            if (playing && clip != null && !loop && (played += dt) >= clip.length) playing = false;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Sprite : Object { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
