/// <summary>
/// What every card's status has, whether character, equipment or tactics: the card's id, and
/// whether the posts it already sits in have been searched out.
/// </summary>
public class CardStatus {
	public bool isInitPostSearch = false;

	public string Id {
		get; set;
	}
}
