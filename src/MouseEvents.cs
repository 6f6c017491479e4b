/*
 * Turns mouse input on the book's page into rays inside the current page's own scene, and passes
 * them to subscribed listeners. Update runs only while the book is open and idle (NORMAL) and the
 * pointer is not over UI. For each of three mouse buttons it reports held, released and pressed
 * events. GetPageRay casts from the main camera onto the BookPage layer and feeds the hit's
 * texture coordinate to the page camera as a viewport point.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMouseEventListener
{
    void OnMousePageRay(int mouseButton, Ray ray);
    void OnMouseUpPageRay(int mouseButton, Ray ray);
    void OnMouseDownPageRay(int mouseButton, Ray ray);
}

public class MouseEvents : MonoBehaviour
{
    private Book _book;
    /// <summary>
    /// Listeners are called in the order they subscribed.
    /// </summary>
    private List<IMouseEventListener> listeners = new List<IMouseEventListener>();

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
    
    protected void Update()
    {
        if (book.state != BookState.NORMAL)
        {
            return;
        }

        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            // Pointer is over UI.
            return;
        }
        
        // Buttons 0 to 2; a button can be held, released and pressed in the same frame, and each
        // event is sent separately.
        for (var mouseButton = 0; mouseButton < 3; mouseButton++)
        {
            if (Input.GetMouseButton(mouseButton))
            {
                var ray = this.GetPageRay();
                if (ray != null)
                {
                    foreach (var listener in listeners)
                    {
                        listener.OnMousePageRay(mouseButton, ray.Value);
                    }
                }
            }
            if (Input.GetMouseButtonUp(mouseButton))
            {
                // Only release events draw debug rays.
                var ray = this.GetPageRay(true);
                if (ray != null)
                {
                    foreach (var listener in listeners)
                    {
                        listener.OnMouseUpPageRay(mouseButton, ray.Value);
                    }
                }
            }
            if (Input.GetMouseButtonDown(mouseButton))
            {
                var ray = this.GetPageRay();
                if (ray != null)
                {
                    foreach (var listener in listeners)
                    {
                        listener.OnMouseDownPageRay(mouseButton, ray.Value);
                    }
                }
            }
        }
    }

    public void Subscribe(IMouseEventListener listener)
    {
        listeners.Add(listener);
    }

    protected void Unsubscribe(IMouseEventListener listener)
    {
        listeners.Remove(listener);
    }

    public Ray? GetPageRay(bool debug = false)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // hit.textureCoord is only meaningful when the collider hit is a MeshCollider. A hit at
        // the page's centre gives (0.5, 0.5), which becomes a ray through the centre of the page
        // camera's view.
        if (Physics.Raycast(ray, out var hit, Mathf.Infinity, LayerMask.GetMask("BookPage")))
        {
            Vector2 textureCoord = hit.textureCoord;
            var page = this.book.GetCurrentPage();
            var pageRay = page.pageCamera.ViewportPointToRay(textureCoord);
            
            if (debug)
            {
                // A random hue tells successive debug rays apart; each pair stays drawn for three
                // seconds.
                var color = HSVColor.ColorFromHSV(Random.value * 360, 1, 1);
                Debug.DrawRay(ray.origin, ray.direction * 100, color, 3);
                Debug.DrawRay(pageRay.origin, pageRay.direction * 100, color, 3);
            }
            
            return pageRay;
        }
        else
        {
            return null;
        }
    }
}
