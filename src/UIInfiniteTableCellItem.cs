using UnityEngine;

// One cell object of a UIInfiniteTableView, the data index it shows, and its neighbours in the
// table's linked order.
public class UIInfiniteTableCellItem
{
	public GameObject Target { get; set; }
	public int Index { get; private set; }
	public UIInfiniteTableCellItem Prev { get; set; }
	public UIInfiniteTableCellItem Next { get; set; }

	public void SetIndex(int index)
	{
		Index = index;
	}
}
