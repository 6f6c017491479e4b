/*
 * Tests game rules in-process, moving time on with Engine.RunFrame(seconds) and Time.timeScale
 * instead of starting the program. A test that raises timeScale sets it back to 1, and GameObjects
 * a test creates are destroyed, because that state is static and outlives the test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void TimerCountsDownOnScaledTimeAndReadsFalseWhenFinished()
    {
        // A negative duration and a null timer both read as false, and a zero duration reports
        // progress 1.
        Assert.False(new Timer(-1));
        Assert.False((Timer)null);
        Assert.Equal(1f, new Timer(0).progress);

        var timer = new Timer(1);
        Assert.True(timer);
        Time.timeScale = 5;
        // At 5x, a 0.1 s frame counts as 0.5 s, so the 1 s timer is half done.
        Engine.RunFrame(0.1f);
        Time.timeScale = 1;
        Assert.Equal(0.5f, timer.progress, 3);
        Assert.Equal(0.5f, timer.remaining, 3);
        // The 2 s frame overshoots the timer, yet progress stops at 1 and remaining at 0.
        Engine.RunFrame(2);
        Assert.False(timer);
        Assert.Equal(1f, timer.progress);
        Assert.Equal(0f, timer.remaining);
    }

    [Fact]
    public void HsvHuesGiveTheirPrimariesAndWrapAt360()
    {
        Assert.Equal(new Color(1, 0, 0), HSVColor.ColorFromHSV(0, 1, 1));
        Assert.Equal(new Color(0, 1, 0), HSVColor.ColorFromHSV(120, 1, 1));
        Assert.Equal(new Color(0, 0, 1), HSVColor.ColorFromHSV(240, 1, 1));
        // Hue 360 gives the same red as hue 0.
        Assert.Equal(new Color(1, 0, 0), HSVColor.ColorFromHSV(360, 1, 1));
    }

    [Fact]
    public void PlayedSoundsLeaveWhenTheirClipsEndInRealTime()
    {
        var gameObject = new GameObject();
        var sounds = gameObject.AddComponent<SoundSystem>();
        sounds.sounds = new[] { new SoundSystem.SoundItem { name = "Tap", audioClip = new[] { new AudioClip { name = "Tap", length = 0.5f } } } };
        // At 5x a 0.5 s clip, played at pitch 1, still lasts 0.5 s of real time: 2.5 s of game time.
        Time.timeScale = 5;
        sounds.Play("Tap");
        sounds.Play("Tap");
        // 0.4 s at 5x is 2 s of game time, short of 2.5 s, so both played sounds remain as
        // children.
        Engine.RunFrame(0.4f);
        Assert.Equal(2, gameObject.transform.Cast<Transform>().Count());
        // A further 0.2 s brings the total to 3 s of game time, past 2.5 s, so both children are
        // gone.
        Engine.RunFrame(0.2f);
        Time.timeScale = 1;
        Assert.Empty(gameObject.transform);
        UnityEngine.Object.Destroy(gameObject);
    }

    [Fact]
    public void UnknownTrackOrSoundPrintsAWarning()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        var gameObject = new GameObject();
        // The components are added while the object is inactive, so their arrays are set before
        // activation. No code here asks for "Menu", yet its warning is expected.
        gameObject.SetActive(false);
        gameObject.AddComponent<MusicSystem>().music = new MusicSystem.MusicItem[0];
        gameObject.AddComponent<SoundSystem>().sounds = new SoundSystem.SoundItem[0];
        gameObject.SetActive(true);
        gameObject.GetComponent<SoundSystem>().Play("Nope");
        Console.SetOut(console);
        UnityEngine.Object.Destroy(gameObject);
        Assert.Contains("Warning: Cannot find music item 'Menu'", output.ToString());
        Assert.Contains("Warning: Cannot play sound 'Nope'", output.ToString());
    }
}
