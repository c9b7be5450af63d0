// Stands in for the Unity engine's built-in components: Camera, Animator, AudioSource/AudioClip, CanvasGroup,
// Renderer/MeshRenderer/Material. Nothing is drawn or heard; they keep the state that scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
    }

    public enum HumanBodyBones
    {
        Head = 10
    }

    // No animation runs: no state carries a tag.
    public partial struct AnimatorStateInfo
    {
        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public partial class Animator : Behaviour
    {
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        // The avatar's bone is the child named after it ("Head"), null when there is none.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return transform.Find(humanBoneId.ToString());
        }
    }

    public partial class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { _name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    // Plays in simulated time: isPlaying stays true for the clip's length.
    public partial class AudioSource : Behaviour
    {
        [NonSerialized] private float _playEnd = -1f;
        [NonSerialized] private float _oneShotEnd = -1f;
        [NonSerialized] private bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        public bool isPlaying => _playing && (loop || Time.time < _playEnd) || Time.time < _oneShotEnd;

        public void Play()
        {
            _playing = clip;
            // The end time is taken from scaled Time.time, so with a timeScale of 0 a clip that
            // has started reports isPlaying for as long as the scale stays 0. Unity's audio does
            // not follow timeScale.
            _playEnd = Time.time + (clip ? clip.length : 0f);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip)
            {
                _oneShotEnd = Math.Max(_oneShotEnd, Time.time + clip.length);
            }
        }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public partial class Material : Object
    {
        [NonSerialized] private Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material()
        {
        }

        public void SetColor(string name, Color value) => _properties[name] = value;
        public Color GetColor(string name) => _properties.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
    }

    public partial class Renderer : Component
    {
        [NonSerialized] private Material _material;

        public Material material
        {
            // The first read makes a new empty material named after the object, not a copy of a
            // shared material as Unity's renderer makes.
            get { return _material ?? (_material = new Material { _name = name + " (Instance)" }); }
            set { _material = value; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }
}
