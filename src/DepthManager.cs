/*
 * Sets NGUI panel depths and runs DepthSortRule passes over a transform hierarchy. A running panel
 * counter, sPanelCnt, is shared across calls, and Reset seeds it from the number of active panels,
 * or 1 if none are found.
 */
using UnityEngine;
using System;

[Serializable]
public class DepthManager
{
	public enum DepthType
	{
		None,
		Scene,
		Dialog,
		SkipThis,				// 무시
	}

	public static int sPanelCnt = 0;
	public static void Reset()
	{
		UIPanel[] panels = NGUITools.FindActive<UIPanel>();
		if( panels != null )
		{
			sPanelCnt = panels.Length;
		}
		else
		{
			sPanelCnt = 1;
		}
	}

	// Dialog만 적용
	public static void PreDepthDialog( Transform trParent )
	{
		foreach( Transform item in trParent )
		{
			UIPanel itemPanel = item.GetComponent<UIPanel>();
			if( itemPanel != null )
			{
				// Numbering goes pre-order and continues from sPanelCnt, so Reset should run
				// first. Normalizing also happens inside every recursive call, not only once at
				// the end.
				itemPanel.depth = ++ sPanelCnt;

			}

			PreDepthDialog( item );
		}

		NGUITools.NormalizePanelDepths();
	}

	public static void Refresh( Transform trParent )
	{
		foreach( Transform item in trParent )
		{
			if( item.name == "DialogBase" )
			{
				continue;
			}

			DepthSortRule depthSortRule = item.GetComponent<DepthSortRule>();
			if( depthSortRule != null )
			{
				// Any rule already claimed by an enclosing rule's walk returns at once from this
				// call.
				depthSortRule.Refresh( 0 );

			}
			Refresh( item );
		}
	}
}
