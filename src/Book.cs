/*
 * Loads the "world" scene additively, collects every Page in it sorted by index, and then runs the
 * book as a state machine stepped once per frame in Update. Open, Close and RequestFlip each check
 * a Can* guard, set the state and, except for RequestFlip, start actionTimer. Update moves the
 * cover and camera along the opening or closing curve by the timer's progress, and snaps to the
 * end pose once the timer reads false. A flip is first requested, then started in Update once the
 * music is almost finished. SetPage sends the old page's camera to the flip texture and the new
 * page's camera to the main page texture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Book : MonoBehaviour
{
    /// <summary>
    /// Looked up by tag on first use and cached; the lookup is repeated on each access while it
    /// returns null.
    /// </summary>
    private MusicSystem _music;
    public MusicSystem music
    {
        get
        {
            if (_music == null)
            {
                _music = Hierarchy.GetComponentWithTag<MusicSystem>();
            }

            return _music;
        }
    }

    private SoundSystem _sounds;
    public SoundSystem sounds
    {
        get
        {
            if (_sounds == null)
            {
                _sounds = Hierarchy.GetComponentWithTag<SoundSystem>();
            }
    
            return _sounds;
        }
    }
    
    [Header("Book")]
    public BookState state;
    /// <summary>
    /// Shared by opening, closing and flipping; Update reads its progress and treats the timer
    /// reading false as the end of the current action.
    /// </summary>
    public Timer actionTimer;
    
    [Header("Cover")]
    public Transform coverFront;
    public Transform coverBack;

    public Transform coverOpenTransform;
    public Transform coverClosedTransform;

    [Header("Camera")]
    public Camera bookCamera;
    public Transform cameraOpenTransform;
    public Transform cameraClosedTransform;
    public GameObject directionalLight;

    [Header("Opening")]
    public float openingDuration = 1f;

    [Header("Closing")]
    public float closingDuration = 1f;
    
    [Header("Pages")]
    public int currentPageIndex;
    public List<Page> pages;

    [Header("Page")]
    public Transform pageTransform;
    public RenderTexture pageRenderTexture;

    [Header("Flip Page")]
    public Page flipPage;
    public Transform pageFlipTransform;
    public RenderTexture pageFlipRenderTexture;
    public Animator pageFlipAnimator;
    public Animator pageBackFlipAnimator;
    public string pageFlipAnimationName;
    public float pageFlipDuration;
    public AnimationCurve openingCurve;
    public AnimationCurve closingCurve;
    
    protected System.Collections.IEnumerator Start()
    {
        pageFlipTransform.gameObject.SetActive(false);
        directionalLight.SetActive(false);
        
        string worldSceneName = "world";
        SceneManager.LoadScene(worldSceneName, LoadSceneMode.Additive);
        // wait a frame for the world to be loaded
        yield return null;

        // Clearing first drops any entries assigned in the inspector, so only pages found in the
        // world scene remain.
        pages.Clear();
        foreach (var root in SceneManager.GetSceneByName(worldSceneName).GetRootGameObjects())
        {
            AddPagesAndChildren(root.transform);
        }

        // List position, not hierarchy order, sets the reading order: pages with index 3, 1, 2 end
        // up as 1, 2, 3, and currentPageIndex indexes this sorted list.
        pages = pages.OrderBy(p => p.index).ToList();
        
        // Deactivates every page and detaches its camera from any render texture, so no page
        // renders until Open.
        DisableAllPages();
    }

    /// <summary>
    /// Depth-first walk that visits a parent before its children, picking up a Page at any depth.
    /// </summary>
    private void AddPagesAndChildren(Transform transform)
    {
        var page = transform.GetComponent<Page>();
        if (page != null)
        {
            pages.Add(page);
        }

        foreach (Transform child in transform)
        {
            AddPagesAndChildren(child);
        }
    }

    public void DisableAllPages()
    {
        foreach (var p in pages)
        {
            p.RenderTo(null);
        }
    }
    
    protected void Update()
    {
        switch (this.state)
        {
            case BookState.CLOSED:
            {
                // Reapplied every frame, so the closed pose holds even if something else rotates
                // the cover.
                coverFront.rotation = coverClosedTransform.rotation;
                pageTransform.gameObject.SetActive(false);
                break;
            }
            case BookState.OPENING:
            {
                var f = openingCurve.Evaluate(actionTimer.progress);
                coverFront.rotation = Quaternion.Lerp(coverClosedTransform.rotation, coverOpenTransform.rotation, f);
                bookCamera.transform.position = Vector3.Lerp(cameraClosedTransform.position, cameraOpenTransform.position, f);
                bookCamera.transform.rotation = Quaternion.Lerp(cameraClosedTransform.rotation, cameraOpenTransform.rotation, f);
                // Snapping to the exact open pose makes the end state independent of how far the
                // curve reached on the last frame.
                if (!actionTimer)
                {
                    coverFront.rotation = coverOpenTransform.rotation;
                    bookCamera.transform.position = cameraOpenTransform.position;
                    bookCamera.transform.rotation = cameraOpenTransform.rotation;
                    this.state = BookState.NORMAL;
                }
                break;
            }
            case BookState.CLOSING:
            {
                var f = closingCurve.Evaluate(actionTimer.progress);
                // Interpolates in the opposite direction from opening, from the open pose to the
                // closed one.
                coverFront.rotation = Quaternion.Lerp(coverOpenTransform.rotation, coverClosedTransform.rotation, f);
                bookCamera.transform.position = Vector3.Lerp(cameraOpenTransform.position, cameraClosedTransform.position, f);
                bookCamera.transform.rotation = Quaternion.Lerp(cameraOpenTransform.rotation, cameraClosedTransform.rotation, f);


                if (!actionTimer)
                {
                    coverFront.rotation = coverClosedTransform.rotation;
                    bookCamera.transform.position = cameraClosedTransform.position;
                    bookCamera.transform.rotation = cameraClosedTransform.rotation;
                    this.state = BookState.CLOSED;
                    // Pages are disabled only now, so the last page stays visible while the cover
                    // closes.
                    DisableAllPages();
                }
                break;
            }
            case BookState.FLIPPING:
            {
                if (!actionTimer)
                {
                    // The previous page keeps rendering into the flip texture until the flip
                    // animation's time is up.
                    this.state = BookState.NORMAL;
                    pageFlipTransform.gameObject.SetActive(false);
                    if (flipPage != null)
                    {
                        flipPage.RenderTo(null);
                    }
                }
                break;
            }
            case BookState.REQUESTINGFLIP:
            {
                // The flip waits for the current music part to be close to its end, so page turns
                // follow the music.
                if (music.IsCurrentAlmostFinished())
                {
                    this.Flip();
                }
                break;
            }
            default:
            {
                // Reached in NORMAL, where the cover is held open.
                coverFront.rotation = coverOpenTransform.rotation;
                break;
            }
        }
    }

    /// <summary>
    /// Example: with currentPageIndex 2, SetPage(3) renders pages[2] into the flip texture and
    /// pages[3] into the page texture, and pages[3] starts its own music. Called from Open with
    /// currentPageIndex -1, there is no previous page and flipPage becomes null.
    /// </summary>
    public void SetPage(int pageIndex)
    {
        var previousPageIndex = this.currentPageIndex;
        this.currentPageIndex = pageIndex;

        flipPage = previousPageIndex >= 0 && previousPageIndex < this.pages.Count
            ? this.pages[previousPageIndex]
            : null;
        var page = GetCurrentPage();
            
        if (flipPage != null)
        {
            flipPage.RenderTo(this.pageFlipRenderTexture);
        }

        if (page != null)
        {
            page.RenderTo(pageRenderTexture);
            page.OnBecomesCurrentPage();
        }
    }
    
    [ContextMenu("Open")]
    public void Open()
    {
        if (!CanOpen())
        {
            return;
        }
        state = BookState.OPENING;
        actionTimer = new Timer(this.openingDuration);
        // Setting -1 before SetPage(0) means no previous page is routed to the flip texture.
        this.currentPageIndex = -1;
        this.SetPage(0);
        pageTransform.gameObject.SetActive(true);
    }

    public bool CanOpen()
    {
        return this.state == BookState.CLOSED;
    }
    
    [ContextMenu("Close")]
    public void Close()
    {
        if (!CanClose())
        {
            return;
        }
        state = BookState.CLOSING;
        actionTimer = new Timer(this.closingDuration);
        // The switch to the menu item is immediate, because MusicSystem swaps at once whenever the
        // menu is involved.
        music.Play(music.MENU);
        // GetCurrentPage now returns null, but the pages keep rendering until the closing timer
        // ends and DisableAllPages runs.
        this.currentPageIndex = -1;
    }

    public bool CanClose()
    {
        return this.state == BookState.NORMAL;
    }
    
    [ContextMenu("RequestFlip")]
    public void RequestFlip()
    {
        if (!CanRequestFlip())
        {
            return;
        }
        // The actual flip starts later, from Update, once the music allows it.
        state = BookState.REQUESTINGFLIP;
    }

    private void Flip()
    {
        state = BookState.FLIPPING;
        actionTimer = new Timer(pageFlipDuration);
        // Moves forward one page; the old page becomes flipPage and renders on the turning sheet.
        this.SetPage(this.currentPageIndex + 1);
        pageFlipTransform.gameObject.SetActive(true);
        var animationHash = Animator.StringToHash(this.pageFlipAnimationName);
        // Playing on layer -1 from normalized time 0 restarts the animation from its start on both
        // sides of the sheet.
        pageFlipAnimator.Play(animationHash, -1, 0f);
        pageBackFlipAnimator.Play(animationHash, -1, 0f);
        sounds.Play("Flip");
    }

    public bool CanRequestFlip()
    {
        if (this.state != BookState.NORMAL)
        {
            return false;
        }

        // The upper bound leaves a next page to turn to: with 5 pages, index 3 can flip and index
        // 4 cannot.
        if (this.currentPageIndex < 0 || this.currentPageIndex >= this.pages.Count - 1)
        {
            return false;
        }

        var page = GetCurrentPage();
        // The range check above guarantees page is not null here; the music must also be past its
        // first part.
        return page.canFlip && music.IsLooping();
    }

    /// <summary>
    /// Returns null for -1 or any index outside the list, instead of throwing.
    /// </summary>
    public Page GetCurrentPage()
    {
        var pageIndex = this.currentPageIndex >= 0 && this.currentPageIndex < this.pages.Count
            ? currentPageIndex
            : -1;
        return pageIndex == -1 ? null : this.pages[pageIndex];
    }
}
