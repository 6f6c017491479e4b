using System;
using System.Linq;
using UnityEngine;

public class SoundSystem : MonoBehaviour
{
    [Serializable]
    public class SoundItem
    {
        public string name;
        public AudioClip[] audioClip;

        public AudioClip GetRandomAudioClip()
        {
            // Picks any clip with equal chance; Range's upper bound is excluded for ints.
            return audioClip[UnityEngine.Random.Range(0, audioClip.Length)];
        }
    }

    public SoundItem[] sounds;
    private int playCount = 0;
    
    public void Play(string name)
    {
        var soundItem = sounds.FirstOrDefault(si => si.name == name);
        if (soundItem != null)
        {
            // The numbered name keeps each new source apart in the hierarchy.
            var go = new GameObject((++playCount).ToString("000") + " - " + name);
            var source = go.AddComponent<AudioSource>();
            var clip = soundItem.GetRandomAudioClip();
            source.PlayOneShot(clip);
            source.transform.parent = transform;
            source.transform.localPosition = Vector3.zero;
            source.transform.localRotation = Quaternion.identity;
            // The source goes when its clip ends; at pitch 1 the clip takes real time, and the delay
            // counts game time, which timeScale speeds up.
            Destroy(go, clip.length * Time.timeScale);
        }
        else
        {
            Debug.LogWarning("Cannot play sound '" + name + "'", this);
        }
    }
}
