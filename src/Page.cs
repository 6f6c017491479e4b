/*
 * Runs in the editor as well and drives one page's camera, moving it back and forth between two
 * locations. In play mode the move follows game time; in the editor it follows testProgress, so
 * the view can be previewed. Book routes the camera's output through RenderTo.
 * OnBecomesCurrentPage restarts the page's clock and music, and Update can unlock flipping after
 * flipWaitDuration. The GameObject is renamed to "Page" plus its index every frame, and that name
 * selects the music item.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Page : MonoBehaviour
{
    private Book _book;
    public Book book
    {
        get
        {
            if (_book == null)
            {
                _book = Hierarchy.GetComponentWithTag<Book>();
            }
            
            return _book;
        }
    }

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

    [Header("Page")]
    public int index = 1;
    [TextArea(3, 10)]
    public string text;

    [Header("Flip")]
    public bool canFlip;
    public float flipWaitDuration;
    /// <summary>
    /// Counts from the last OnBecomesCurrentPage, and advances only while the page is active.
    /// </summary>
    private float timeSincePageStart;
    
    [Header("Camera")]
    public Camera pageCamera;
    public AnimationCurve cameraMoveCurve;
    public Transform locationA;
    public Transform locationB;
    public float autoMoveSize = 0.2f;

    [Header("Camera Settings")]
    public float cameraMoveDuration = 5f;

    [Header("Test Camera Location (default to 0.5f)")]
    [Range(0,1)]
    public float testProgress = 0.5f;

    protected void Start()
    {
        // Default locations are created only in play mode, so the editor pass does not add objects
        // to the scene. With autoMoveSize 0.2, A sits 0.2 to the camera's left and B 0.2 to its
        // right.
        if (Application.isPlaying)
        {
            if (locationA == null)
            {
                locationA = new GameObject().transform;
                locationA.name = "Location A for page " + index;
                locationA.parent = transform;
                locationA.position = pageCamera.transform.position - pageCamera.transform.right * autoMoveSize;
                locationA.rotation = pageCamera.transform.rotation;
            }

            if (locationB == null)
            {
                locationB = new GameObject().transform;
                locationB.name = "Location B for page " + index;
                locationB.parent = transform;
                locationB.position = pageCamera.transform.position + pageCamera.transform.right * autoMoveSize;
                locationB.rotation = pageCamera.transform.rotation;
            }
        }
    }

    public void OnBecomesCurrentPage()
    {
        this.timeSincePageStart = 0f;
        // Plays the music item whose name matches this object's name, which Update keeps as "Page"
        // plus the index.
        music.Play(name);
    }

    protected void Update()
    {
        timeSincePageStart += Time.deltaTime;
        
        name = "Page " + this.index;
        
        if (locationA != null && locationB != null)
        {
            // The cycle follows Time.time, not the time since the page opened: with a duration of
            // 5 and a time of 12, the ratio is 2 / 5 = 0.4.
            var ratio = Application.isPlaying
                ? Time.time % this.cameraMoveDuration / this.cameraMoveDuration
                : this.testProgress;

            ratio = this.cameraMoveCurve.Evaluate(ratio);
            
            pageCamera.transform.position = Vector3.Lerp(locationA.position, locationB.position, ratio);
            pageCamera.transform.rotation = Quaternion.Lerp(locationA.rotation, locationB.rotation, ratio);
        }

        if (Application.isPlaying && this.flipWaitDuration > 0f)
        {
            // With a positive wait, canFlip is overwritten every frame; a wait of 3 unlocks the
            // flip after 3 s. A wait of 0 leaves canFlip to other components such as the gem
            // puzzle.
            this.canFlip = this.timeSincePageStart > this.flipWaitDuration;
        }
    }

    /// <summary>
    /// A null texture also deactivates the whole page, which stops its Update and its camera.
    /// </summary>
    public void RenderTo(RenderTexture rt)
    {
        gameObject.SetActive(rt != null);
        pageCamera.targetTexture = rt;
    }
}
