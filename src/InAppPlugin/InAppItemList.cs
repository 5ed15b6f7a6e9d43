/// <summary>
/// Store items in the order of the price list and of restore: plane models 6, 7, 8, 9, 3, 4, 5, 10.
/// </summary>
public enum InAppItemList
{
	ITEM_747_8 = 0,
	ITEM_747_400,
	ITEM_747_8F,
	ITEM_A380_800,
	ITEM_B767_200,
	ITEM_B767_300,
	ITEM_B767_400,
	ITEM_KC10
}
