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
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public enum HumanBodyBones
    {
        Hips = 0,
        LeftUpperLeg = 1,
        RightUpperLeg = 2,
        LeftLowerLeg = 3,
        RightLowerLeg = 4,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Chest = 8,
        Neck = 9,
        Head = 10,
        LeftShoulder = 11,
        RightShoulder = 12,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftLowerArm = 15,
        RightLowerArm = 16,
        LeftHand = 17,
        RightHand = 18
    }

    // No animation runs: no state carries a tag or a name.
    public partial struct AnimatorStateInfo
    {
        public float normalizedTime => 0f;
        public float length => 0f;

        public bool IsTag(string tag)
        {
            return false;
        }

        public bool IsName(string name)
        {
            return false;
        }
    }

    public partial class Animator : Behaviour
    {
        [NonSerialized] internal Dictionary<HumanBodyBones, Transform> _bones = new Dictionary<HumanBodyBones, Transform>();
        [NonSerialized] private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        // Null unless the host set one with EngineHost.SetBoneTransform.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return _bones.TryGetValue(humanBoneId, out var t) ? t : null;
        }

        public void SetTrigger(string name) => _parameters[name] = true;
        public void ResetTrigger(string name) => _parameters[name] = false;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInteger(string name) => _parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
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
            _playEnd = Time.time + (clip ? clip.length : 0f);
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = -1f;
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

        public Material(Material source)
        {
            _name = source._name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        internal Material()
        {
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) => _properties[name] = value;
        public Color GetColor(string name) => _properties.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
        public void SetFloat(string name, float value) => _properties[name] = value;
        public float GetFloat(string name) => _properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    public partial class Renderer : Component
    {
        [NonSerialized] private Material _material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return _material ?? (_material = new Material { _name = name + " (Instance)" }); }
            set { _material = value; }
        }

        public Material sharedMaterial
        {
            get { return material; }
            set { _material = value; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }
}
