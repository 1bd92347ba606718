/// <summary>
/// The window a card info / evolve view was opened from; it decides where Esc and closing lead.
/// </summary>
public enum ParentWindow
{
	None,
	DeckBuilder,
	CardsCollection
}
