/*
 * Runs a puzzle page in which each of three "From" gems must be clicked and then matched with the
 * "To" target that has the same number. The GameObject names hold the puzzle state: a matched pair
 * is renamed with a "Success" prefix, and Update unlocks the page's flip and starts its second
 * music item once all six names have that prefix. Mouse-up rays come from MouseEvents, to which
 * this subscribes in Start. OnEnable restores starting names and positions and locks the flip
 * again.
 */
using System.Linq;
using UnityEngine;

public class GemMover : MonoBehaviour, IMouseEventListener
{
    [Header("Gems Begin")]
    public Transform gem1begin;
    public Transform gem2begin;
    public Transform gem3begin;
    
    [Header("Gems From")]
    public Transform gem1from;
    public Transform gem2from;
    public Transform gem3from;
    
    [Header("Gems To")]
    public Transform gem1to;
    public Transform gem2to;
    public Transform gem3to;

    [Header("State")]
    public Transform selected;
    
    public float flyDuration = 1f;

    /// <summary>
    /// Left empty; only button release is used, but the listener interface needs all three
    /// handlers.
    /// </summary>
    public void OnMousePageRay(int mouseButton, Ray ray)
    {
        
    }

    public void OnMouseUpPageRay(int mouseButton, Ray ray)
    {
        // Only button 0, the left button, takes part in the puzzle.
        if (mouseButton != 0)
        {
            return;
        }

        bool hit = Physics.Raycast(
            ray,
            out var raycastHit,
            Mathf.Infinity,
            LayerMask.GetMask("Gem"));
        if (hit)
        {
            // The collider sits on a child, so its parent is the gem whose name carries the state.
            var hitTransform = raycastHit.transform.parent;
            if (hitTransform.name.EndsWith("From"))
            {
                // start
                selected = hitTransform;
                sounds.Play("Tap_Low");
            }
            else if (hitTransform.name.EndsWith("To"))
            {
                // end
                if (selected != null && selected.name[3] == hitTransform.name[3])
                {
                    // The index is read before the assignment takes effect. The new names end in
                    // neither "From" nor "To", so a matched pair can no longer be picked.
                    selected.name = "Success moving to " + selected.name[3];
                    hitTransform.name = "Success joined by " + hitTransform.name[3];
                    selected.GetComponent<Lerper>().LerpTo(hitTransform, flyDuration);
                    sounds.Play("Tap_Low");
                    selected = null;
                }
            }
            else
            {
                // Hitting a gem that is neither a free source nor a free target, such as one
                // already matched, clears the selection.
                selected = null;
            }
        }
        else
        {
            // A click that misses every gem also clears the selection.
            selected = null;
        }
    }

    public void OnMouseDownPageRay(int mouseButton, Ray ray)
    {
        
    }
    
    private MouseEvents _mouseEvents;
    public MouseEvents mouseEvents
    {
        get
        {
            if (_mouseEvents == null)
            {
                _mouseEvents = Hierarchy.GetComponentWithTag<MouseEvents>();
            }
            
            return _mouseEvents;
        }
    }

    private Page _page;
    public Page page
    {
        get
        {
            if (_page == null)
            {
                _page = GetComponent<Page>();
            }
            
            return _page;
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
    
    /// <summary>
    /// If no MouseEvents is found, the gems never receive clicks.
    /// </summary>
    protected void Start()
    {
        if (mouseEvents != null)
        {
            mouseEvents.Subscribe(this);
        }
    }

    protected void OnEnable()
    {
        this.Reset();
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is reset. It
    /// renames the gems to their suffix form so they can be matched again.
    /// </summary>
    protected void Reset()
    {
        gem1from.name = "Gem1From";
        gem1from.transform.position = gem1begin.position;
        gem1from.transform.rotation = gem1begin.rotation;
        
        gem2from.name = "Gem2From";
        gem2from.transform.position = gem2begin.position;
        gem2from.transform.rotation = gem2begin.rotation;
        
        gem3from.name = "Gem3From";
        gem3from.transform.position = gem3begin.position;
        gem3from.transform.rotation = gem3begin.rotation;
        
        gem1to.name = "Gem1To";
        gem2to.name = "Gem2To";
        gem3to.name = "Gem3To";
        
        // The page stays locked until all three pairs are matched.
        this.page.canFlip = false;
    }

    protected void Update()
    {
        var all = new[] {gem1from, gem2from, gem3from, gem1to, gem2to, gem3to};
        if (!this.page.canFlip)
        {
            // The canFlip check above makes this trigger once per solve, until OnEnable resets the
            // puzzle.
            if (all.All(m => m.name.StartsWith("Success")))
            {
                this.page.canFlip = true;
                // The music item is looked up by the page's name plus " - 2".
                music.Play(page.name + " - 2");
            }
        }
    }
}
