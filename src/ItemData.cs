/// <summary>
/// Pairs an amount with an ITEM_TYPE, as plain data without methods.
/// </summary>
public class ItemData
{
	public int amount;
	public ITEM_TYPE type;
}
