/*
 * Loads the named clip from Resources on each call and plays it once on the AudioSource that Awake
 * adds.
 */
using UnityEngine;

namespace Common
{
    public class AudioManager : Singleton<AudioManager>
    {
        private AudioSource _audioSource;

        private void Awake()
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlaySound(string name)
        {
            _audioSource.PlayOneShot(Resources.Load<AudioClip>(name));
        }
    }
}
