/// <summary>
/// The book's states in the order Book.Update moves through them; CLOSED comes first so a new book
/// starts closed.
/// </summary>
public enum BookState
{
    CLOSED,
    OPENING,
    NORMAL,
    REQUESTINGFLIP,
    FLIPPING,
    CLOSING,
}
