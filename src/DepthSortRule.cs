/*
 * Renumbers the draw depths of NGUI widgets under one transform. Refresh walks the subtree
 * depth-first, gives each widget the next depth from startDepth, then moves every widget that uses
 * the font material above all the others. An IsChecked flag lets each rule run only once. When one
 * rule's walk reaches an object that carries another rule, it either claims that rule, so that
 * rule's later Refresh returns at once, or leaves that object's widget alone if the rule was
 * already claimed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DepthSortRule : MonoBehaviour 
{
	private const string FontMaterial		= "Font Material";

	public DepthManager.DepthType depthType = DepthManager.DepthType.None;

	
	//---------------------------------------------
	// internal
	//---------------------------------------------

	int		mDepth			= 0;
	int		mFontDepth 		= 0;
	/// <summary>
	/// Set by this rule's first Refresh or by an enclosing rule's walk; nothing in this class
	/// clears it.
	/// </summary>
	bool	mIsChecked		= false;

	/// <summary>
	/// Maps each material name to the last depth given to a widget using it. Entries are never
	/// removed.
	/// </summary>
	Dictionary< string, int > mDicMaterial = new Dictionary<string, int>();

	public bool IsChecked
	{
		get
		{
			return mIsChecked;
		}
		set
		{
			mIsChecked = value;
		}
	}

	public void Refresh( int startDepth, Transform parent = null )
	{
		if( IsChecked == true )
		{
			return;
		}

		IsChecked = true;

		if( parent == null )
		{
			parent = this.transform;
		}

		mDepth = startDepth;

		RefreshInternal( parent );

		// Example: widgets A (atlas), B (font), C (atlas) get depths 0, 1, 2 in the walk. The map
		// ends as atlas 2 and font 1, so font depths start at 3 and B moves to 3, above everything
		// else.
		int maxDepth = 0;
		foreach( int depth in mDicMaterial.Values )
		{
			maxDepth = Mathf.Max( maxDepth, depth );
		}

		mFontDepth = maxDepth + 1;
		RefreshFont( parent );
	}

	public void RefreshFont( Transform parent )
	{
		foreach( Transform item in parent )
		{
			// DialogBase subtrees are skipped here too, as in RefreshInternal.
			if( item.name == "DialogBase" )
			{
				continue;
			}

			UIWidget widget = item.GetComponent<UIWidget>();
			if( widget != null && widget.material != null )
			{
				string materialName = widget.material.name;
				if( materialName == FontMaterial )
				{
					widget.depth = mFontDepth++;
				}
			}

			RefreshFont( item );
		}
	}

	public string DepthToTab( int depth )
	{
		string tab = string.Empty;
		for( int n = 0; n < depth; ++n )
		{
			tab += "\t";
		}

		return tab;
	}

	public void LogDic()
	{
		foreach( string key in mDicMaterial.Keys )
		{
			Debug.Log( key.ToString() + ":" + mDicMaterial[key].ToString() );
		}
	}

	public void RefreshInternal( Transform parent = null )
	{
		foreach( Transform item in parent )
		{
			// DialogBase는 skip
			if( item.name == "DialogBase" )
			{
				continue;
			}

			bool shalldPass = true;

			DepthSortRule depthSortRule = item.GetComponent<DepthSortRule>();
			if( depthSortRule != null )
			{
				// An already checked rule keeps its own widget's depth, but the recursion below
				// still renumbers that object's children.
				if( depthSortRule.IsChecked == true )
				{
					shalldPass = false;
				}
				else
				{
					depthSortRule.IsChecked = true;
				}
			}

			if( shalldPass == true )
			{
				UIWidget widget = item.GetComponent<UIWidget>();
				if( widget != null )
				{
					widget.depth = mDepth ++;

					if( widget.material != null )
					{
						string materialName = widget.material.name;
						if( mDicMaterial.ContainsKey( materialName ) == false )
						{
							mDicMaterial.Add( materialName, 0 );
						}

						mDicMaterial[ materialName ] = widget.depth;
					}
				}
			}

			RefreshInternal( item );
		}
	}
}
