using UnityEngine;

public partial class RecordsPopup : MonoBehaviour
{
	/// <summary>
	/// Removes the rows of every tab, and forgets the rows still waiting for an avatar, so the next
	/// build starts from empty grids.
	/// </summary>
	private void ClearTabsContent()
	{
		RecordsGrid[] grids = { missionGrid, chainGrid, damageGrid, killsGrid, survivalGrid };
		foreach (RecordsGrid tabGrid in grids) {
			if (tabGrid == null) {
				continue;
			}
			// Rows are detached at once, so the grid lays out only the new rows even before the
			// old ones are destroyed at the end of the frame.
			for (int i = tabGrid.transform.childCount - 1; i >= 0; i--) {
				Transform row = tabGrid.transform.GetChild(i);
				row.parent = null;
				Destroy(row.gameObject);
			}
		}
		userTex.Clear();
	}
}
