/*
 * Runs the book as a console program. Main registers the code for the "world" scene, builds the
 * main scene, runs three frames, then reads commands from standard input until it ends. A command
 * can press a button, flip the speed toggle, click a screen point, wait some frames or print one
 * object's pose, and every command that succeeds ends by printing the screen's texts and button
 * states. BuildMain fills the shared fields ui and buildText, which Run and PrintScreen read, so
 * it must finish before any command runs. Each object made through Make is kept in made, the list
 * that "show" searches by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the book: builds the main scene and the "world" scene in code, gives
/// the scripts their inspector values, runs the frame loop and reads a user's commands, one a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// The real time of one frame; the engine scales it by Time.timeScale, and "wait" turns seconds
    /// into a count of these steps.
    /// </summary>
    private const float Step = 1f / 60f;

    /// <summary>
    /// The height of the book's page, which fills the view of a 60 degree camera 1 unit away; its
    /// width follows the 4:3 screen.
    /// </summary>
    private static readonly float PageHeight = 2f * MathF.Tan(MathF.PI / 6f);
    /// <summary>
    /// Multiplying before dividing keeps the sum in floats, since Screen.width / Screen.height
    /// alone would be an integer division giving 1; with the 800 by 600 screen the height is about
    /// 1.155 and the width about 1.540. PageHeight is declared first so it is set before this line
    /// reads it.
    /// </summary>
    private static readonly float PageWidth = PageHeight * Screen.width / Screen.height;

    /// <summary>
    /// Objects that scripts make on their own never enter this list, and it keeps destroyed ones,
    /// which then compare equal to null.
    /// </summary>
    private static readonly List<GameObject> made = new List<GameObject>();
    private static BookUI ui;
    private static Text buildText;

    public static void Main()
    {
        // Float parsing in "click" and "wait" and the printed vectors then use a dot as the
        // decimal sign on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // LoadScene looks the builder up by this name, so it has to be registered before the first
        // frame calls it.
        SceneManager.Register("world", BuildWorld);
        BuildMain();
        // Book.Start loads the world in the first frame and finds its pages in the second, which
        // BookUI shows in the third.
        for (var frame = 0; frame < 3; frame++)
        {
            Engine.RunFrame(Step);
        }
        PrintScreen();
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
        }
    }

    private static void Run(string line)
    {
        Console.WriteLine("> " + line);
        // At most two parts: "click 400 300" gives the command "click" and the argument "400 300";
        // an empty line gives the command "", which falls to the unknown case.
        var words = line.Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "open":
                Click(ui.openButton);
                break;
            case "close":
                Click(ui.closeButton);
                break;
            case "flip":
                Click(ui.requestFlipButton);
                break;
            case "fast":
                // The frame after the change lets the scripts see the new value before the screen
                // prints.
                ui.timeScaleToggle.isOn = !ui.timeScaleToggle.isOn;
                Engine.RunFrame(Step);
                break;
            case "click":
                var point = argument.Split(' ');
                // The point needs exactly one space between two numbers; "400  300" splits into
                // three parts and is rejected.
                if (point.Length != 2 || !float.TryParse(point[0], out var x) || !float.TryParse(point[1], out var y))
                {
                    Console.WriteLine("Bad point: '" + argument + "'");
                    return;
                }
                // Coordinates are screen pixels, so "click 400 300" is the centre of the 800 by
                // 600 screen; the press frame reports the button as down and the release frame as
                // up, since each frame's end clears both.
                Input.mousePosition = new Vector3(x, y, 0);
                Input.SetMouseButton(0, true);
                Engine.RunFrame(Step);
                Input.SetMouseButton(0, false);
                Engine.RunFrame(Step);
                break;
            case "wait":
                if (!float.TryParse(argument, out var seconds))
                {
                    Console.WriteLine("Bad number: '" + argument + "'");
                    return;
                }
                // The count is rounded to whole frames: "wait 1" runs 60, while "wait 0.005" or a
                // negative time runs none. These are real steps, so game time moves by the seconds
                // times Time.timeScale.
                for (var frames = (int)Math.Round(seconds / Step); frames > 0; frames--)
                {
                    Engine.RunFrame(Step);
                }
                break;
            case "show":
                // The first object with the name is taken; if it has been destroyed it reads as
                // null and is reported as missing, even when a later one shares the name.
                var shown = made.FirstOrDefault(g => g.name == argument);
                if (shown == null)
                {
                    Console.WriteLine("No object named '" + argument + "'");
                    return;
                }
                Console.WriteLine(shown.name + ": active " + shown.activeInHierarchy + ", position " + shown.transform.position +
                                  ", rotation " + shown.transform.rotation);
                break;
            default:
                // Errors return without reprinting the screen; only commands that succeed reach
                // the print below.
                Console.WriteLine("Unknown command: '" + line + "'");
                return;
        }
        PrintScreen();
    }

    /// <summary>
    /// The engine hands a click to the button before the frame's scripts run.
    /// </summary>
    private static void Click(Button button)
    {
        button.Click();
        Engine.RunFrame(Step);
    }

    private static void PrintScreen()
    {
        // Prints four lines each prefixed "| ": the build text, the state and page texts, then
        // each button's name with "[on]" or "[off]" for whether it can be pressed, such as "Open
        // [on]  Close [off]  Request Flip [off]"; the speed toggle is not shown.
        var buttons = new[] { ui.openButton, ui.closeButton, ui.requestFlipButton };
        Console.WriteLine("| " + buildText.text);
        Console.WriteLine("| " + ui.stateText.text);
        Console.WriteLine("| " + ui.pageText.text);
        Console.WriteLine("| " + string.Join("  ", buttons.Select(b => b.name + (b.interactable ? " [on]" : " [off]"))));
    }

    private static GameObject Make(string name, Transform parent, Vector3 localPosition = default)
    {
        var gameObject = new GameObject(name);
        made.Add(gameObject);
        // The parent is set before the local position because the parent setter keeps the world
        // pose; in the other order the object would keep localPosition as its world position
        // instead.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    /// <summary>
    /// The book lies in the x-y plane facing -z; the open camera looks at it along +z from 1 unit away.
    /// </summary>
    private static void BuildMain()
    {
        var root = Make("Main", null);
        // With the root inactive, components added below it get no Awake or OnEnable, so none runs
        // before its fields are filled; activating it at the end sends them all at once.
        root.SetActive(false);

        var book = Make("Book", root.transform).AddComponent<Book>();
        // Hierarchy.GetComponentWithTag searches by the type's name, so each system's tag must
        // match its class name.
        book.gameObject.tag = "Book";
        // The camera starts at the closed spot, 3 units back from the book.
        book.bookCamera = Make("Book Camera", root.transform, new Vector3(0, 0, -3)).AddComponent<Camera>();
        book.bookCamera.gameObject.tag = "MainCamera";
        book.cameraOpenTransform = Make("Camera Open", root.transform, new Vector3(0, 0, -1)).transform;
        book.cameraClosedTransform = Make("Camera Closed", root.transform, new Vector3(0, 0, -3)).transform;
        book.directionalLight = Make("Directional Light", root.transform);

        // The covers hinge on the spine at the page's left edge and open by half a turn about y.
        book.coverFront = Make("Cover Front", book.transform, new Vector3(-PageWidth / 2, 0, -0.01f)).transform;
        // The front cover sits 0.01 toward the camera and the back cover 0.01 behind, so the page
        // at z 0 lies between them.
        book.coverBack = Make("Cover Back", book.transform, new Vector3(-PageWidth / 2, 0, 0.01f)).transform;
        book.coverClosedTransform = Make("Cover Closed", book.transform).transform;
        book.coverOpenTransform = Make("Cover Open", book.transform).transform;
        book.coverOpenTransform.rotation = Quaternion.Euler(0, 180, 0);
        // Slow at both ends and steep between: with straight lines between keys, half time gives
        // 0.5 and an eighth gives 0.05.
        book.openingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 0.1f), new Keyframe(0.75f, 0.9f), new Keyframe(1, 1));
        book.closingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // One chained assignment gives all three durations one second.
        book.openingDuration = book.closingDuration = book.pageFlipDuration = 1f;

        book.pages = new List<Page>();
        book.pageTransform = Make("Book Page", book.transform).transform;
        book.pageTransform.gameObject.layer = LayerMask.NameToLayer("BookPage");
        // The page's box matches the page size and is 0.01 thick.
        book.pageTransform.gameObject.AddComponent<BoxCollider>().size = new Vector3(PageWidth, PageHeight, 0.01f);
        book.pageRenderTexture = new RenderTexture { name = "Page" };
        book.pageFlipRenderTexture = new RenderTexture { name = "Page Flip" };
        // The flipping page sits at z -0.005, between the front cover and the page.
        book.pageFlipTransform = Make("Page Flip", book.transform, new Vector3(0, 0, -0.005f)).transform;
        book.pageFlipAnimator = book.pageFlipTransform.gameObject.AddComponent<Animator>();
        // As a child of Page Flip, the back side moves and turns with it.
        book.pageBackFlipAnimator = Make("Page Flip Back", book.pageFlipTransform).AddComponent<Animator>();
        book.pageFlipAnimationName = "Flip";

        var music = Make("Music System", root.transform).AddComponent<MusicSystem>();
        music.gameObject.tag = "MusicSystem";
        // Each track's once part and loop part last as long as their clip; "Page 1 - 2" has a once
        // part of zero length.
        music.music = new[] { Track("Menu", 2, 4), Track("Page 1", 3, 4), Track("Page 1 - 2", 0, 4), Track("Page 2", 2, 4), Track("Page 3", 2, 4) };

        var sounds = Make("Sound System", root.transform).AddComponent<SoundSystem>();
        sounds.gameObject.tag = "SoundSystem";
        // "Tap_Low" holds two clips, the others one each.
        sounds.sounds = new[] { Sound("Flip", "Flip"), Sound("Tap_Low", "Tap_Low 1", "Tap_Low 2"), Sound("Tap_High", "Tap_High") };

        Make("Mouse Events", root.transform).AddComponent<MouseEvents>().gameObject.tag = "MouseEvents";
        Make("Event System", root.transform).AddComponent<EventSystem>();

        var canvas = Make("Canvas", root.transform);
        ui = canvas.AddComponent<BookUI>();
        ui.stateText = Make("State Text", canvas.transform).AddComponent<Text>();
        ui.pageText = Make("Page Text", canvas.transform).AddComponent<Text>();
        // Each button's handler is a Book method bound to this Book instance.
        ui.openButton = MakeButton("Open", canvas.transform, book.Open);
        ui.closeButton = MakeButton("Close", canvas.transform, book.Close);
        ui.requestFlipButton = MakeButton("Request Flip", canvas.transform, book.RequestFlip);
        ui.timeScaleToggle = Make("5x", canvas.transform).AddComponent<Toggle>();
        buildText = Make("Build Info", canvas.transform).AddComponent<Text>();
        buildText.gameObject.AddComponent<BuildInfo>().gameVersion = "1.0";

        // Every behaviour under Main now gets Awake and OnEnable, in the tree's order, and Start
        // in the first frame.
        root.SetActive(true);
    }

    private static Button MakeButton(string name, Transform parent, Action onClick)
    {
        var button = Make(name, parent).AddComponent<Button>();
        button.onClick += onClick;
        return button;
    }

    private static MusicSystem.MusicItem Track(string name, float onceTime, float loopTime)
    {
        return new MusicSystem.MusicItem
        {
            name = name,
            once = new MusicSystem.TimedAudio { time = onceTime, audioClip = new AudioClip { name = name + " once", length = onceTime } },
            loop = new MusicSystem.TimedAudio { time = loopTime, audioClip = new AudioClip { name = name + " loop", length = loopTime } },
        };
    }

    private static SoundSystem.SoundItem Sound(string name, params string[] clipNames)
    {
        // Every sound clip lasts half a second.
        return new SoundSystem.SoundItem { name = name, audioClip = clipNames.Select(c => new AudioClip { name = c, length = 0.5f }).ToArray() };
    }

    /// <summary>
    /// Pages stand 100 units apart, built out of order so that Book's sort puts them in order.
    /// </summary>
    private static void BuildWorld()
    {
        // After the order 3, 1, 2, pages[1] is page 1, pages[2] page 2 and pages[0] page 3.
        // Objects made while LoadScene runs this builder belong to the "world" scene.
        var pages = new[] { MakePage(3), MakePage(1), MakePage(2) };

        // Page 1: the gem puzzle, with a camera that stays put so the gems keep their screen points.
        var page1 = pages[1];
        // One transform serves as both locations, at world (100, 0, -1) in front of the page.
        page1.locationA = page1.locationB = Make("Camera Spot", page1.transform, new Vector3(0, 0, -1)).transform;
        var gems = page1.gameObject.AddComponent<GemMover>();
        // A quarter of the page each way, about 0.385 and 0.289, puts the begin spots and the
        // "From" gems on an upper row and the "To" gems on a lower one, in a different order.
        float x = PageWidth / 4, y = PageHeight / 4;
        gems.gem1begin = Make("Gem1Begin", page1.transform, new Vector3(-x, y, 0)).transform;
        gems.gem2begin = Make("Gem2Begin", page1.transform, new Vector3(0, y, 0)).transform;
        gems.gem3begin = Make("Gem3Begin", page1.transform, new Vector3(x, y, 0)).transform;
        gems.gem1from = MakeGem("Gem1From", page1.transform, new Vector3(-x, y, 0)).transform;
        gems.gem2from = MakeGem("Gem2From", page1.transform, new Vector3(0, y, 0)).transform;
        gems.gem3from = MakeGem("Gem3From", page1.transform, new Vector3(x, y, 0)).transform;
        gems.gem1to = MakeGem("Gem1To", page1.transform, new Vector3(x, -y, 0)).transform;
        gems.gem2to = MakeGem("Gem2To", page1.transform, new Vector3(-x, -y, 0)).transform;
        gems.gem3to = MakeGem("Gem3To", page1.transform, new Vector3(0, -y, 0)).transform;

        // Page 2: the flip unlocks after a wait; the camera drifts between locations Page makes.
        var page2 = pages[2];
        page2.flipWaitDuration = 3f;
        // In world terms the bouncer starts at (200, 0, 1), two units beyond page 2's camera, and
        // the watcher at (200.5, 0.3, 0) is told to look at it.
        var bouncer = Make("Bouncer", page2.transform, new Vector3(0, 0, 1)).AddComponent<Bounce>();
        bouncer.bounceMagnitude = new Vector3(0.2f, 0.2f, 0.2f);
        Make("Watcher", page2.transform, new Vector3(0.5f, 0.3f, 0)).AddComponent<LookAt>().lookAt = bouncer.transform;

        // Page 3 allows the flip, but is the last page.
        pages[0].canFlip = true;

        foreach (var page in pages)
        {
            // Activating each page root only now sends Awake and OnEnable after every field is
            // set, in the array's order 3, 1, 2.
            page.gameObject.SetActive(true);
        }
    }

    private static Page MakePage(int index)
    {
        // Page roots have no parent, which makes them the scene's root objects; page 3 stands at x
        // 300.
        var root = Make("Page " + index, null, new Vector3(100 * index, 0, 0));
        root.SetActive(false);
        var page = root.AddComponent<Page>();
        page.index = index;
        page.pageCamera = Make("Page " + index + " Camera", root.transform, new Vector3(0, 0, -1)).AddComponent<Camera>();
        // Up and back: with straight lines between the keys it gives 0.5 at a quarter, 1 at half
        // time and 0 again at the end.
        page.cameraMoveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        return page;
    }

    /// <summary>
    /// Gems and slots take clicks on a child's box on layer "Gem"; a gem that flies has a Lerper.
    /// </summary>
    private static GameObject MakeGem(string name, Transform parent, Vector3 localPosition)
    {
        var gem = Make(name, parent, localPosition);
        // Only the three "From" gems get a Lerper, not the "To" ones.
        if (name.EndsWith("From"))
        {
            gem.AddComponent<Lerper>();
        }
        // The box is a child named after the gem plus " Box", a cube 0.15 on a side.
        var box = Make(name + " Box", gem.transform);
        box.layer = LayerMask.NameToLayer("Gem");
        box.AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.15f);
        return gem;
    }
}
