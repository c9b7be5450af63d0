/*
 * Plays an audio clip from a temporary GameObject. Get builds the object with its own AudioSource
 * at a position and configures it, and Execute starts playback. Undo destroys the object, either
 * on request or, with autoDestroy, once the clip's length has passed.
 */
using System.Collections;
using UnityEngine;

namespace Core.Commands
{
    public class CmdPlaySound : MonoCommand
    {
        private AudioSource _audioSource = null;
        private AudioClip _audioClip = null;
        private bool _oneShot = false;        
        private bool _autoDestroy = false;

        public static CmdPlaySound Get(Vector3 soundPos, AudioClip audioClip, bool oneShot, 
            bool loop, bool autoDestroy, bool isStereo)
        {
            var go = new GameObject("SoundPlayer");
            var cmd = go.AddComponent<CmdPlaySound>();
            var audioSource = go.AddComponent<AudioSource>();
            
            go.transform.position = soundPos;
            // True gives a fully 3D source placed at soundPos; false plays it as 2D regardless of
            // position.
            audioSource.spatialBlend = isStereo ? 1 : 0;
            
            cmd.Init(audioClip, audioSource, oneShot, loop, autoDestroy);

            return cmd;
        }

        private void Init(AudioClip audioClip, AudioSource audioSource, bool oneShot, bool loop, bool autoDestroy)
        {
            _audioClip = audioClip;
            _audioSource = audioSource;
            _audioSource.playOnAwake = false;
            _audioSource.clip = _audioClip;
            _audioSource.loop = loop;
            _oneShot = oneShot;
            _autoDestroy = autoDestroy;
        }

        public override void Execute()
        {
            if (_oneShot)
            {
                // One-shot playback ignores the source's clip and loop settings, and repeated
                // Execute calls overlap instead of restarting.
                _audioSource.PlayOneShot(_audioClip);
            }
            else
            {
                _audioSource.Play();
            }
            
            if (_autoDestroy)
            {
                UndoAfterPlayEnds();
            }
        }

        public void UndoAfterPlayEnds()
        {
            StartCoroutine(UndoAfterPlay());
        }

        private IEnumerator UndoAfterPlay()
        {
            // This waits one clip length, so a looping source with autoDestroy is still destroyed
            // after the first pass.
            yield return new WaitForSeconds(_audioClip.length);
            Undo();
        }

        public override void Undo()
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
