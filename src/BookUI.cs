/*
 * Updates a debug panel each frame that shows the book's state, the remaining action time and the
 * page number, enables each button from the matching Book check, and sets the game speed from a
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class BookUI : MonoBehaviour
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

    public Text stateText;
    public Text pageText;
    
    public Button openButton;
    public Button closeButton;
    public Button requestFlipButton;
    public Toggle timeScaleToggle;

    protected void Update()
    {
        var stateString = "BookState: " + this.book.state.ToString();
        if (book.actionTimer)
        {
            stateString += " (" + book.actionTimer.remaining.ToString("0.0") + "s)";
        }

        stateText.text = stateString;
        // Shown one-based, so a closed book with currentPageIndex -1 reads as 0 of the page count.
        pageText.text = "BookPage " + (this.book.currentPageIndex + 1) + "/" + this.book.pages.Count;
        openButton.interactable = book.CanOpen();
        closeButton.interactable = book.CanClose();
        requestFlipButton.interactable = book.CanRequestFlip();

        // When the toggle is on, game time runs five times faster, which also speeds up timed
        // actions that use game time.
        Time.timeScale = timeScaleToggle.isOn ? 5 : 1;
    }
}
