using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Runs the start program as a user does, with commands on its input, and reads what it prints.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each gem's From and then its To, at their screen points while the book is open.
    /// </summary>
    private const string SolvePuzzle = "click 400 450\nclick 200 150\nclick 600 450\nclick 400 150\nclick 200 450\nclick 600 150\n";

    /// <summary>
    /// Returns what was printed at the start, then what each command printed, in order.
    /// </summary>
    private static string[] Play(string commands)
    {
        // Both streams are redirected because the commands go in on standard input and everything
        // printed is read back.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(commands);
        // Closing input ends the command stream after the last command.
        process.StandardInput.Close();
        // Reading to the end before waiting keeps a full output pipe from stalling the program
        // while the test waits for it to exit.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // For example, "intro\n> a\n> b" gives { "intro", "a", "b" }: index 0 is the start, and
        // index k belongs to the k-th command.
        return output.Split("\n> ");
    }

    /// <summary>
    /// The position, then the rotation, that a show command printed.
    /// </summary>
    private static float[] Shown(string section)
    {
        // Only numbers with a decimal point match. For "(1.000, 2.000, 3.000) (0.000, 1.000,
        // 0.000, 0.000)" this gives seven values: indexes 0–2 are the position and 3–6 the
        // rotation's x, y, z, w.
        return Regex.Matches(section.Split('\n')[1], @"-?\d+\.\d+").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void OpeningShowsPage1AndItsMusicAndClosingShutsTheBook()
    {
        // Sections: 1 open, 2 and 3 show, 4 wait, 5 close, 6 wait, 7 show Cover Front, 8 wait, 9
        // show Page 1.
        var s = Play("open\nshow Page 1\nshow Page 2\nwait 1\nclose\nwait 0.23\nshow Cover Front\nwait 1\nshow Page 1\n");
        Assert.Contains("Speaker: Menu once", s[0]);
        Assert.Contains("BookState: OPENING (1.0s)", s[1]);
        Assert.Contains("Speaker: Page 1 once", s[1]);
        Assert.Contains("Page 1: active True", s[2]);
        Assert.Contains("Page 2: active False", s[3]);
        Assert.Contains("BookState: NORMAL", s[4]);
        Assert.Contains("BookState: CLOSING", s[5]);
        Assert.Contains("Speaker: Menu once", s[5]);
        // 15 frames into the 1 s close: closingCurve, a straight line, gives 0.25 of the way from
        // open (0, ±1, 0, 0) to closed (0, 0, 0, ±1); openingCurve would give 0.1.
        var cover = Shown(s[7]);
        // Indexes 4 and 6 are the rotation's y and w. Taking their absolute values makes the ratio
        // the same for q and −q.
        Assert.Equal(0.25f, Math.Abs(cover[6]) / (Math.Abs(cover[4]) + Math.Abs(cover[6])), 0.01);
        Assert.Contains("BookState: CLOSED", s[8]);
        Assert.Contains("Page 1: active False", s[9]);
    }

    [Fact]
    public void ScreenShowsBuildAndStateAndOffersOnlyWhatTheBookAccepts()
    {
        // Sections: 1 close while already closed, 2 open, 3 wait, 4 fast, 5 close, 6 wait.
        var s = Play("close\nopen\nwait 1\nfast\nclose\nwait 0.2\n");
        var buildTime = File.GetLastWriteTime(Path.Combine(AppContext.BaseDirectory, "Book.dll"));
        var shown = Regex.Match(s[0], @"\| (.*) \(version 1\.0\)").Groups[1].Value;
        // The invariant culture makes the month name English, so the parse works whatever the
        // machine's culture.
        var shownTime = DateTime.ParseExact(shown, "HH:mm:ss on dd MMMM yyyy", CultureInfo.InvariantCulture);
        Assert.True(Math.Abs((shownTime - buildTime).TotalMinutes) < 2, shown + " is not the build time " + buildTime);
        Assert.Contains("BookState: CLOSED\n| BookPage 1/3\n| Open [on]  Close [off]  Request Flip [off]", s[0]);
        Assert.Contains("BookState: CLOSED", s[1]);
        // Right after open, while the book is opening, all three buttons are off.
        Assert.Contains("Open [off]  Close [off]  Request Flip [off]", s[2]);
        Assert.Contains("BookState: NORMAL\n| BookPage 1/3\n| Open [off]  Close [on]  Request Flip [off]", s[3]);
        // At 5x, the 1 s close is over after 13 frames of 1/60 s, and the menu music plays at pitch 5.
        Assert.Contains("Speaker: Menu once (pitch 5)", s[5]);
        Assert.Contains("BookState: CLOSED", s[6]);
    }

    [Fact]
    public void GemPuzzleMatchesByDigitAndUnlocksTheFlipWithTheNextTrack()
    {
        // Sections: 1 click before open, 2 open, 3 click while opening, 4 wait, 5–7 clicks, 8
        // wait, 9 show, 10–12 clicks, 13–18 SolvePuzzle, 19 wait.
        var s = Play("click 200 450\nopen\nclick 200 450\nwait 1\nclick 200 450\nclick 200 150\nclick 600 150\nwait 1.1\n" +
                     "show Success moving to 1\nclick 400 450\nclick 50 50\nclick 200 150\n" + SolvePuzzle + "wait 1\n");
        Assert.DoesNotContain("Tap_Low", s[1]);
        Assert.DoesNotContain("Tap_Low", s[3]);
        Assert.Contains("Speaker: Tap_Low", s[5]);
        Assert.DoesNotContain("Tap_Low", s[6]);
        Assert.Contains("Speaker: Tap_Low", s[7]);
        Assert.DoesNotContain("Tap_High", s[7]);
        // After the 1.1 s wait, exactly one Tap_High is printed.
        Assert.Single(Regex.Matches(s[8], "Tap_High"));
        // The comparison is exact, so the printed decimals must parse to exactly these floats.
        Assert.Equal(new[] { 100.385f, -0.289f, 0f }, Shown(s[9]).Take(3));
        Assert.Contains("Speaker: Tap_Low", s[10]);
        Assert.DoesNotContain("Tap_Low", s[12]);
        // Solved, the flip still waits for "Page 1 - 2", queued until "Page 1" ends its intro.
        Assert.Contains("Request Flip [off]", s[18]);
        Assert.DoesNotContain("Page 1 - 2", s[18]);
        Assert.Contains("Speaker: Page 1 - 2 loop", s[19]);
        // Joining every section checks the whole run, not just one step.
        Assert.DoesNotContain("Page 1 loop", string.Concat(s));
        Assert.Contains("Request Flip [on]", s[19]);
    }

    [Fact]
    public void FlipWaitsForTheTracksEndAndTurnsThePagesInOrder()
    {
        // Sections: 1 open, 2 wait, 3–8 puzzle, 9 wait, 10 flip, 11–13 waits, 14 and 15 shows, 16
        // wait, 17 flip, 18 and 19 waits.
        var s = Play("open\nwait 1\n" + SolvePuzzle + "wait 2.5\nflip\nwait 1.2\nwait 1\nwait 1\nshow Page 1\nshow Page 2\nwait 4\nflip\nwait 4\nwait 4\n");
        Assert.Contains("Request Flip [on]", s[9]);
        Assert.Contains("BookState: REQUESTINGFLIP", s[10]);
        // The text "Flip (pitch" is matched because "Request Flip [..]" appears in every state
        // line, so a bare "Flip" would always be found.
        Assert.DoesNotContain("Flip (pitch", s[11]);
        Assert.Contains("Speaker: Flip", s[12]);
        Assert.Contains("BookState: FLIPPING", s[12]);
        Assert.Contains("BookState: NORMAL\n| BookPage 2/3\n| Open [off]  Close [on]  Request Flip [off]", s[13]);
        Assert.Contains("Page 1: active False", s[14]);
        Assert.Contains("Page 2: active True", s[15]);
        Assert.Contains("Request Flip [on]", s[16]);
        Assert.Contains("Speaker: Flip", s[18]);
        Assert.Contains("BookPage 3/3", s[18]);
        Assert.Contains("Speaker: Page 3 loop", s[19]);
        // On page 3 of 3 the flip stays off.
        Assert.Contains("Request Flip [off]", s[19]);
    }

    [Fact]
    public void MusicPlaysItsIntroThenLoops()
    {
        // Menu starts once at launch. It has not looped by 1.9 s, it loops within the next 0.2 s,
        // and it loops again in the following 4 s.
        var s = Play("wait 1.9\nwait 0.2\nwait 4\n");
        Assert.Contains("Speaker: Menu once", s[0]);
        Assert.DoesNotContain("Menu loop", s[1]);
        Assert.Contains("Speaker: Menu loop", s[2]);
        Assert.Contains("Speaker: Menu loop", s[3]);
    }

    [Fact]
    public void Page2CameraDriftsWhileTheBouncerStaysNearAndTheWatcherFacesIt()
    {
        // Sections 12 and 13 show the camera and the bouncer, then 15 and 16 show them again 1.5 s
        // later, and 17 shows the watcher.
        var s = Play("open\nwait 1\n" + SolvePuzzle + "wait 2.5\nflip\nwait 3\nshow Page 2 Camera\nshow Bouncer\nwait 1.5\nshow Page 2 Camera\nshow Bouncer\nshow Watcher\n");
        var cameras = new[] { Shown(s[12]), Shown(s[15]) };
        var bouncers = new[] { Shown(s[13]), Shown(s[16]) };
        Assert.NotEqual(cameras[0][0], cameras[1][0]);
        Assert.All(cameras, c => Assert.InRange(c[0], 199.8f, 200.2f));
        Assert.NotEqual(bouncers[0].Take(3), bouncers[1].Take(3));
        Assert.All(bouncers, b => Assert.True(Math.Abs(b[0] - 200) <= 0.2f && Math.Abs(b[1]) <= 0.2f && Math.Abs(b[2] - 1) <= 0.2f));
        var watcher = Shown(s[17]);
        // Turning the forward axis (0, 0, 1) by the watcher's rotation gives where it faces. This
        // is compared, axis by axis, with the unit direction to the bouncer's later position.
        var facing = new UnityEngine.Quaternion(watcher[3], watcher[4], watcher[5], watcher[6]) * new UnityEngine.Vector3(0, 0, 1);
        var toBouncer = System.Numerics.Vector3.Normalize(new System.Numerics.Vector3(bouncers[1][0] - watcher[0], bouncers[1][1] - watcher[1], bouncers[1][2] - watcher[2]));
        Assert.Equal(toBouncer.X, facing.x, 0.01);
        Assert.Equal(toBouncer.Y, facing.y, 0.01);
        Assert.Equal(toBouncer.Z, facing.z, 0.01);
    }
}
