/*
 * Plays named music items, each made of an intro part ("once") followed by a looping part
 * ("loop"), and each part has a time that sets when the next part starts. Play queues an item, and
 * Update starts it when the current part's timer ends; a change to or from the menu item swaps at
 * once instead. When nothing is queued, Update plays the current item's next part, which repeats
 * the loop. IsLooping and IsCurrentAlmostFinished let Book decide when a page can turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusicSystem : MonoBehaviour
{
    [Serializable]
    public class TimedAudio
    {
        /// <summary>
        /// How long the part holds the item's timer; this, not the clip length, sets when the next
        /// part starts, so a clip may overlap the next one.
        /// </summary>
        public float time;
        public AudioClip audioClip;
    }

    [Serializable]
    public class MusicItem
    {
        public string name;
        public TimedAudio once;
        public TimedAudio loop;

        [HideInInspector]
        public int playCount;
        public Timer isPlaying;

        private List<AudioSource> sources = new List<AudioSource>();

        public void Play(MusicSystem ms)
        {
            // The first call plays "once" and every later call plays "loop": playCount 1 uses
            // once, and 2, 3 and so on use loop.
            this.playCount++;
            var timedAudio = playCount == 1 ? once : loop;
            isPlaying = new Timer(timedAudio.time);
            // A part with a time under 0.01 s sets the timer but creates no audio source.
            if (timedAudio.time < 0.01f)
            {
                return;
            }
            // The two-digit count in the name tells repeated parts apart in the hierarchy.
            var go = new GameObject(name + " " + playCount.ToString("00"));
            var source = go.AddComponent<AudioSource>();
            // Sources of parts whose clips have ended are destroyed, and read as null.
            sources.RemoveAll(s => s == null);
            sources.Add(source);
            source.pitch = Time.timeScale;
            source.PlayOneShot(timedAudio.audioClip);
            source.transform.parent = ms.transform;
            source.transform.localPosition = Vector3.zero;
            source.transform.localRotation = Quaternion.identity;
            // With pitch at timeScale, the clip ends after its length in game time.
            Destroy(go, timedAudio.audioClip.length);
        }

        /// <summary>
        /// Returns the item to its first-play state, so its next Play starts with the intro, and
        /// destroys any of its sources still playing.
        /// </summary>
        public void Reset()
        {
            this.playCount = 0;
            this.isPlaying = new Timer(-1);
            foreach (var source in this.sources.Where(s => s != null))
            {
                Destroy(source.gameObject);
            }
            sources.Clear();
        }
    }

    public MusicItem[] music;
    private MusicItem currentMusicItem;
    private MusicItem nextMusicItem;

    public string MENU = "Menu";
    protected void Awake()
    {
        this.Play(MENU);
    }

    protected void Update()
    {
        // When no item is current, or the current part's timer has ended, this takes the queued
        // item if there is one; with none queued, the current item plays again and so loops.
        if (currentMusicItem == null || !currentMusicItem.isPlaying)
        {
            // change song
            if (nextMusicItem != null)
            {
                currentMusicItem = nextMusicItem;
                nextMusicItem = null;
            }
            if (currentMusicItem != null)
            {
                currentMusicItem.Play(this);
            }
        }
    }

    public void Play(string name)
    {
        // An unknown name sets nextMusicItem to null, which also cancels any item queued earlier.
        nextMusicItem = music.FirstOrDefault(mi => mi.name == name);

        if (nextMusicItem == null)
        {
            Debug.LogWarning("Cannot find music item '" + name + "'", this);
        }
        else
        {
            // The queued item is reset so it starts from its intro.
            nextMusicItem.Reset();

            if (currentMusicItem != null)
            {
                // Other changes wait for the current part to end, so songs join on part
                // boundaries.
                if ((currentMusicItem.name == MENU) ||
                    (nextMusicItem.name == MENU))
                {
                    // instant change
                    currentMusicItem.Reset();
                    currentMusicItem = nextMusicItem;
                    nextMusicItem = null;
                }
            }
        }
    }

    public bool IsLooping()
    {
        // True when nothing is queued and the current item has moved past its intro, or when there
        // is no current item.
        return nextMusicItem == null && (currentMusicItem == null || currentMusicItem.playCount > 1);
    }

    public bool IsCurrentAlmostFinished()
    {
        // Allows a page flip when less than two seconds of the current part remain and no change
        // is queued.
        return nextMusicItem == null && (currentMusicItem == null || currentMusicItem.isPlaying.remaining < 2f);
    }
}
