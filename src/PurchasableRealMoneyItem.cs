/// <summary>
/// Holds a real-money product's id, display title, store-formatted price text and description, set
/// once by the constructor.
/// </summary>
public class PurchasableRealMoneyItem
{
	public PurchasableRealMoneyItem(string identifier, string title, string formattedPrice, string description)
	{
		Identifier = identifier;
		Title = title;
		FormattedPrice = formattedPrice;
		Description = description;
	}

	public string Identifier {get; private set;}

	public string Title {get; private set;}

	public string FormattedPrice {get; private set;}

	public string Description {get; private set;}
}
