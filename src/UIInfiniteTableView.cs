/*
 * Shows a long scrolling list or grid of entries using a small pool of recycled cell objects on
 * top of an NGUI scroll view. Init or InitOrRefresh creates about one screen of cells plus spare
 * rows or columns, and a caller callback fills each cell for its logical index. An optional height
 * callback switches the view to per-entry heights. When the content moves through SetDragAmount or
 * MoveRelative, UpdateCurrentPosition turns the offset from the captured start position into a
 * head or tail index, then rotates pooled cells between the ends of mList, renumbers them and
 * places them again. Two hidden prefab copies at the first and last entry positions alone set the
 * scroll bounds, so the full list can be scrolled while only the pool exists.
 */
using UnityEngine;

public class UIInfiniteTableView : UIScrollView
{
    // arrangement method.
    public enum EArrangement
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// Vertical treats LineCount as the column count and adds rows downward. Horizontal treats
    /// LineCount as the row count and adds columns to the right.
    /// </summary>
    public EArrangement Arrangement;
    // cell default width.
    public float CellWidth;
    // cell default height.
    public float CellHeight;

    /// <summary>
    /// Strength passed to SpringPanel when the content is pulled back inside its bounds. Zero or
    /// below moves the content at once instead.
    /// </summary>
    public float SpringPanelStrength = 13f;

    /// <summary>
    /// Column count in Vertical mode, where maxCol raises it to at least 1. Row count in Horizontal
    /// mode, where it is used as is.
    /// </summary>
    public int LineCount;
    /// <summary>
    /// Number of logical entries. It can exceed the number of pooled cells in mList.
    /// </summary>
    private int ItemCount;
    public GameObject TemplatePrefab;

    /// <summary>
    /// Inactive prefab copies kept across RemoveAll and placed at the first and last entry
    /// positions. Only their widgets feed the bounds override.
    /// </summary>
    private Transform mFirstTemplate;
    private Transform mLastTemplate;

    /// <summary>
    /// Local position the scroll offset is measured from. UpdateCurrentPosition uses mFirstPosition
    /// minus the current position as the offset.
    /// </summary>
    private Vector3 mFirstPosition = Vector3.zero;
    /// <summary>
    /// Offset seen on the previous UpdateCurrentPosition. The next call compares against it to tell
    /// the scroll direction.
    /// </summary>
    private Vector3 mPrevPosition = Vector3.zero;
    private bool mIsSetFirstPosition = false;

    private Vector3 mInitPosition = Vector3.zero;

    /// <summary>
    /// mMinShowCount is how many cells the pool may hold. mMaxShowCount is how many cells of the
    /// largest height fit the panel, and Update compares against it.
    /// </summary>
    private int mMinShowCount;
    private int mMaxShowCount;
    
    public delegate void ChangeIndexDelegate(UIInfiniteTableCellItem item, int index);
    public delegate float CellHeightForIndexDelegate(int index);
    private ChangeIndexDelegate mCallback;
    private CellHeightForIndexDelegate mCellHeightCallback;

    /// <summary>
    /// Pooled cells in display order, head first, mirrored by their Prev/Next links. After a rebind
    /// their indices run consecutively from the head.
    /// </summary>
    private System.Collections.Generic.List<UIInfiniteTableCellItem> mList = new System.Collections.Generic.List<UIInfiniteTableCellItem>();
    /// <summary>
    /// Start at the opposite extremes so the first Min/Max comparison always takes the first
    /// height.
    /// </summary>
    private float mMinCellHeight = float.MaxValue;
    private float mMaxCellHeight = float.MinValue;

    /// <summary>
    /// One height per logical entry, filled only in dynamic-height mode.
    /// </summary>
    private System.Collections.Generic.List<float> mCellHeights = new System.Collections.Generic.List<float>();
    private bool mIsUseDynamicCellHeight = false;
    /// <summary>
    /// When set, UpdateCurrentPosition rebinds even if the head or tail index is unchanged. The
    /// flag is cleared at the end of every such call.
    /// </summary>
    private bool mIsChangeHeight = false;
    public int CellCount
    {
        get { return ItemCount; }
    }

    public System.Collections.Generic.List<UIInfiniteTableCellItem> List{
        get { return mList;}
    }
    /// <summary>
    /// Smallest height in dynamic mode. maxRow divides by it so the pool covers a panel filled with
    /// the shortest cells.
    /// </summary>
    private float MinCellHeight
    {
        get
        {
            return mIsUseDynamicCellHeight ? mMinCellHeight : CellHeight;
        }
        
    }

    private float MaxCellHeight
    {
        get
        {
            return mIsUseDynamicCellHeight ? mMaxCellHeight : CellHeight;
        }
    }

    /// 返回索引对应的高度.
    public float GetCellHeightForIndex(int index)
    {
       return mCellHeights[index];
    }
    
    private UIInfiniteTableCellItem Head
    {
        get { return mList.Count <= 0 ? null : mList[0]; }
    }

    private UIInfiniteTableCellItem Tail
    {
        get { return mList.Count <= 0 ? null : mList[mList.Count - 1]; }
    }

    /// <summary>
    /// Maximum number of columns from the panel's clipped rectangle.
    /// </summary>
    private int maxCol
    {
        get
        {
            if (Arrangement == EArrangement.Vertical)
            {
                return LineCount < 1 ? 1 : LineCount;
            }
            // Example: a clip width of 500 and a CellWidth of 120 give CeilToInt(4.17) = 5
            // columns.
            return Mathf.CeilToInt(panel.clipRange.z / CellWidth);
        }
    }

    /// <summary>
    /// Maximum number of rows from the panel's clipped rectangle.
    /// </summary>
    private int maxRow
    {
        get
        {
            if (Arrangement == EArrangement.Vertical)
            {
                // Example: a clip height of 400 and a smallest height of 100 give 4 rows. With 90
                // the result rounds up to 5.
                return Mathf.CeilToInt(panel.clipRange.w / MinCellHeight);
            }
            return LineCount;
        }
    }

    /// <summary>
    /// 重写bounds, 使其不受第一个cell和最后一个cell的位置影响
    /// </summary>
    public override Bounds bounds
    {
        get
        {
            // Bounds are measured only from the two templates, so they cover the whole list rather
            // than just the pooled cells. The result is cached until mCalculatedBounds is cleared.
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = CalculateRelativeWidgetBounds2(mTrans, mFirstTemplate, mLastTemplate);
            }
            return mBounds;
        }
    }

    void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        // Captures the zero-offset position unless ScrollToEnd or ScrollToNearByIndex has already
        // done so.
        if (!mIsSetFirstPosition)
        {
            mIsSetFirstPosition = true;
            mFirstPosition = mTrans.localPosition;
            mPrevPosition = mTrans.localPosition;
        }
    }
    
    private void OnDestroy()
    {
        this.RemoveAll();
    }

    public void RefreshAllCells()
    {
        // Does nothing until a callback has been supplied through Init or InitOrRefresh.
        if (mList == null || mCallback == null)
        {
            return;
        }

        foreach (UIInfiniteTableCellItem item in mList)
        {
            mCallback(item, item.Index);
        }
    }

    public void RefreshCell(int index)
    {
        if (mList == null || mCallback == null )
        {
            return;
        }

        // Only a cell currently in the pool is rebound. An index outside the window is ignored.
        foreach (UIInfiniteTableCellItem item in mList)
        {
            if (item.Index == index)
            {
                mCallback(item, item.Index);
                break;
            }
        }
    }

    private void OnEnable()
    {
        RefreshAllCells();
    }

    private void Update()
    {
        // While the pool holds fewer cells than fit the panel, this clears the base view's
        // mShouldMove flag every frame.
        if (mList.Count < this.mMaxShowCount)
        {
            mShouldMove = false;
        }
    }


    /// <summary>
    /// Matches the requested count to the current one. An equal nonzero count just rebinds. A first
    /// call builds the pool. A larger count appends entries; for example, 10 to 13 calls
    /// AddItemBack three times. A smaller count removes from the tail. A count of 0 on an empty
    /// view still goes through Init.
    /// </summary>
    public void InitOrRefresh(int count, ChangeIndexDelegate callback, CellHeightForIndexDelegate cellHeightCallback = null)
    {
        mCallback = callback;

        // 如果cell数目发生变化, 需要重新初始化一下.
        if (count > 0 && ItemCount == count)
        {
            RefreshAllCells();
        }
        else if (ItemCount == 0)
        {
            this.Init(count, callback, cellHeightCallback);
            // ResetPosition comes from the base scroll view and returns the content to its start
            // after the new layout.
            ResetPosition();
        }
        else if (ItemCount < count)
        {
            int originalCount = ItemCount;
            int increase = count - originalCount;
            for(int i = 0; i < increase; ++i)
            {
                AddItemBack();
            }
            
            // AddItemBack does not bind the cells it creates, so every cell is rebound here.
            RefreshAllCells();
        }
        else
        {
            int originalCount = ItemCount;
            int remove = originalCount - count;
            for (int i = 0; i < remove; ++i)
            {
                // Shrinking removes from the end one entry at a time, then re-lays out the
                // remaining cells. RemoveItem drops the height at the window tail's index, so the
                // final entry's height is moved there first.
                if (mIsUseDynamicCellHeight)
                {
                    mCellHeights.Insert(Tail.Index, mCellHeights[mCellHeights.Count - 1]);
                    mCellHeights.RemoveAt(mCellHeights.Count - 1);
                }
                RemoveTailItem();
            }

            // Cells renumbered by RemoveItem are placed again, then all cells are rebound once the
            // count is final.
            UpdatePosition();
            RefreshAllCells();
        }
    }

    public void Init(int count, ChangeIndexDelegate callback, CellHeightForIndexDelegate cellHeightCallback = null)
    {
        // Clears cells, heights and the dynamic flag so a repeated Init starts from fixed-height
        // mode.
        RemoveAll();

        // 计算动态cell刚开始加载时, cellHeigth的值.
        if (cellHeightCallback != null)
        {
            mIsUseDynamicCellHeight = true;
            mCellHeightCallback = cellHeightCallback;

            if (mCellHeights != null && mCellHeights.Count > 0)
            {
                CloverLog.LogError("Init - count-{0}", mCellHeights.Count);
            }
            // Every height is requested up front because GetCellPositionY, SetTemplate and maxRow
            // need all of them before any cell is placed.
            for (int i = 0; i < count; i++)
            {
                mCellHeights.Add(cellHeightCallback(i));
                mMinCellHeight = Mathf.Min(mMinCellHeight, mCellHeights[i]);
                mMaxCellHeight = Mathf.Max(mMaxCellHeight, mCellHeights[i]);
            }
        }


        mInitPosition = mTrans.position;

        mCallback = callback;
        ItemCount = count;
        // Templates are placed before the pool is sized, so the bounds already span all count
        // entries.
        SetTemplate(count);

        mList.Clear();
        
        // Pool size depends on MinCellHeight and MaxCellHeight, so it is computed only after the
        // heights are known.
        UpdateDisplayCount();

        // Example: Vertical with 2 columns, a 400-high clip and fixed height 100 gives maxRow 4
        // and a pool of 2 × (4 + 1) = 10. With count 6, only 6 cells are created.
        int showCount = Mathf.Min(count, mMinShowCount);

        GameObject obj = null;
        UIInfiniteTableCellItem prev = null;
        UIInfiniteTableCellItem item = null;
        for (int i = 0; i < showCount; ++i)
        {
            obj = NGUITools.AddChild(gameObject, TemplatePrefab);
            // Gives each cell a drag forwarder to this view, so dragging a cell scrolls the list.
            if (obj.GetComponent<UIDragScrollView>() == null)
            {
                obj.AddComponent<UIDragScrollView>().scrollView = this;
            }

            item = new UIInfiniteTableCellItem();
            item.Target = obj;
            item.SetIndex(i);
            mList.Add(item);

            item.Prev = prev;
            item.Next = null;
            if (prev != null)
            {
                prev.Next = item;
            }
            prev = item;
            
            // Each cell is bound as soon as it is created. Positions are applied once, after the
            // loop.
            mCallback(item, i);
        }

        UpdatePosition();
    }

    public override void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        base.SetDragAmount(x, y, updateScrollbars);

        // After the base view moves the content, the pool is recycled and placed again for the new
        // offset.
        UpdateCurrentPosition();
        return;
    }

    /// <summary>
    /// 自己实现MoveRelative函数.
    /// </summary>
    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);
        UpdateCurrentPosition();
        return;
    }

    public void TailToHead()
    {
        // Rotates one row in Vertical mode (maxCol cells) or one column in Horizontal mode (maxRow
        // cells). It stops early with one or no cells. Indices are untouched here; the caller
        // renumbers afterwards.
        int count = Arrangement == EArrangement.Vertical ? maxCol : maxRow;
        for (int i = 0; i < count; ++i)
        {
            UIInfiniteTableCellItem tail = Tail;
            if (tail == null)
            {
                return;
            }
            if (tail == Head)
            {
                return;
            }
            
            if (tail.Prev != null)
            {
                tail.Prev.Next = null;
            }
            tail.Next = Head;
            tail.Prev = null;

            Head.Prev = tail;

            mList.RemoveAt(mList.Count - 1);
            mList.Insert(0, tail);
        }
    }

    public void HeadToTail()
    {
        // Mirror of TailToHead. The head cell is unlinked and appended after the tail, one row or
        // column at a time.
        int count = Arrangement == EArrangement.Vertical ? maxCol : maxRow;

        for (int i = 0; i < count; ++i)
        {
            UIInfiniteTableCellItem head = Head;
            if (head == null)
            {
                return;
            }
            if (head == Tail)
            {
                return;
            }

            Head.Next.Prev = null;
            Head.Next = null;
            Head.Prev = Tail;
            Tail.Next = Head;

            mList.RemoveAt(0);
            mList.Insert(mList.Count, head);
        }
    }

    private void UpdateDisplayCount()
    {
        if (Arrangement == EArrangement.Vertical)
        {
            // Vertical: the pool holds the visible rows plus one spare, or plus two with dynamic
            // heights. Example: 2 columns × (4 + 1) = 10. The other count is the panel height over
            // the tallest height, rounded up.
            mMinShowCount = maxCol * (maxRow + (mIsUseDynamicCellHeight ? 2 : 1)); //上 下
            mMaxShowCount = Mathf.CeilToInt((transform.GetComponent<UIPanel>().height / MaxCellHeight));
        }
        else
        {
            // Horizontal: the pool holds the visible columns plus one spare, times the rows.
            // Example: (5 + 1) × 3 = 18.
            mMinShowCount = (maxCol + 1) * maxRow;  //左 右
            mMaxShowCount = Mathf.CeilToInt((transform.GetComponent<UIPanel>().width / CellWidth));
        }
    }

    private void SetTemplate(int count)
    {
        // Templates are created once and then only moved, so repeated calls reuse them.
        if (mFirstTemplate == null)
        {
            GameObject obj = NGUITools.AddChild(gameObject, TemplatePrefab);
            obj.SetActive(false);
            mFirstTemplate = obj.transform;
            mFirstTemplate.name = "first rect";
        }

        if (mLastTemplate == null)
        {
            GameObject obj = NGUITools.AddChild(gameObject, TemplatePrefab);
            obj.SetActive(false);
            mLastTemplate = obj.transform;
            mLastTemplate.name = "last rect";
        }

        
        // 计算第一个cell的位置.
        float cellX = panel.baseClipRegion.x - (panel.baseClipRegion.z - CellWidth)* 0.5f;
        float cellY = GetFirstPositionY();

        if (Arrangement == EArrangement.Vertical)
        {
            mFirstTemplate.localPosition = new Vector3(cellX, cellY, 0);
            // The last template sits in column LineCount − 1 and lowered by the offset of entry
            // count − 1, marking the far corner of the content.
            mLastTemplate.localPosition = new Vector3(cellX + (LineCount - 1) * CellWidth, cellY - GetCellPositionY(count - 1), 0);

            // In dynamic mode the templates take the first and last entry heights, so the bounds
            // include those cells' full extent.
            if (mIsUseDynamicCellHeight && mCellHeights.Count > 0)
            {
                UIWidget firstTemplateWidget = mFirstTemplate.GetComponent<UIWidget>();
                if (firstTemplateWidget != null)
                {
                    firstTemplateWidget.SetDimensions(firstTemplateWidget.width, (int)mCellHeights[0]);
                }

                UIWidget lastTemplateWidget = mLastTemplate.GetComponent<UIWidget>();
                if (lastTemplateWidget != null)
                {
                    lastTemplateWidget.SetDimensions(lastTemplateWidget.width, (int)mCellHeights[mCellHeights.Count - 1]);
                }
            }
        }
        else
        {
            mFirstTemplate.localPosition = new Vector3(cellX, cellY, 0);
            // Horizontal: the last template moves right by (count − 1) / LineCount columns and
            // down by LineCount − 1 rows. Example: 10 entries in 3 rows give column 3 and a drop
            // of 2 rows.
            mLastTemplate.localPosition = new Vector3(cellX + CellWidth * (LineCount > 0 ? (count - 1) / LineCount : 0), cellY - (LineCount - 1) * CellHeight, 0);
        }
        
        // Bounds are recomputed now because the template moved, and the content is sprung back if
        // the list change left it outside them.
        mCalculatedBounds = true;
        mBounds = CalculateRelativeWidgetBounds2(mTrans, mFirstTemplate, mLastTemplate);
        BeginSpringPanel();
    }

    void BeginSpringPanel()
    {
        // 回弹.
        Vector3 constaint = panel.CalculateConstrainOffset(bounds.min, bounds.max);
        if (SpringPanelStrength > 0f)
        {
            // When the spring finishes, UpdateCurrentPosition runs so the pool matches the final
            // position.
            SpringPanel.Begin(panel.gameObject, mTrans.transform.localPosition  + constaint, SpringPanelStrength).onFinished = UpdateCurrentPosition;
        }
        else
        {
            MoveRelative(new Vector2(0, constaint.y));
            UpdateCurrentPosition();
        }
        return;
    }

    /// <summary>
    /// 移动位置到以此headIndex为起始index的位置
    /// </summary>
    public void UpdateCurrentPosition()
    {
        // The offset grows more negative as later entries come into view. An increase over the
        // previous offset therefore means the view is heading back toward the first entry.
        Vector3 changePosition = mFirstPosition - mTrans.localPosition;

        if (Arrangement == EArrangement.Vertical)
        {
            bool bIsUp = (changePosition.y > mPrevPosition.y) ? true : false;
            if (bIsUp)
            {
                int headIndex = GetHeadIndex(changePosition.y);
                if (Head != null)
                {
                    if (mIsChangeHeight || Head.Index != headIndex)
                    {
                        if (headIndex <= (ItemCount - mList.Count))
                        {
                            TailToHead();
                            // Example with fixed height 100 and 1 column: an offset of −350 gives
                            // head index 3, so the pool is renumbered 3, 4, 5 and onward.
                            SetIndexHeadtoTail(headIndex);
                            UpdatePosition();
                        }
                    }
                }
            }
            else
            {
                Vector3 downPosition = mFirstPosition - mTrans.localPosition;
                int tailIndex = GetTailIndex(downPosition.y);
                if (Tail != null)
                {
                    if (mIsChangeHeight || Tail.Index != tailIndex)
                    {
                        // Keeps tailIndex − (pool size − 1) at zero or above. Example: with 8
                        // cells, a tail index of 6 is skipped.
                        if (tailIndex >= mList.Count)
                        {
                            HeadToTail();
                            SetIndexTailtoHead(tailIndex);
                            UpdatePosition();
                        }
                    }
                }
            }
        }
        else
        {
            // In Horizontal mode the x offset grows positive as later columns appear, so a
            // decrease means scrolling back toward the start.
            bool bIsLeft = (changePosition.x < mPrevPosition.x) ? true : false;
            int rowCount = maxRow;
            if (bIsLeft)
            {
                // Example: with CellWidth 100 and 3 rows, an offset of 250 gives column 2 and head
                // index 6, clamped so at least one full column remains.
                int col = (int)(changePosition.x / CellWidth);
                int headIndex = col * rowCount;
                headIndex = Mathf.Clamp(headIndex, 0, ItemCount - rowCount);
                if (Head != null)
                {
                    if (Head.Index != headIndex
                        && headIndex <= ItemCount - mList.Count)
                    {
                        TailToHead();
                        SetIndexHeadtoTail(headIndex);
                        UpdatePosition();
                    }
                }
            }
            else
            {
                // Last column touched by the right edge of the clip. Example: offset 250 and width
                // 500 give CeilToInt(7.5) = 8, so the tail is 8 × 3 − 1 = 23, clamped to the last
                // entry.
                int col = Mathf.CeilToInt((changePosition.x + panel.clipRange.z) / CellWidth);
                int tailIndex = col * rowCount - 1;
                tailIndex = Mathf.Clamp(tailIndex, 0, ItemCount - 1);
                if (Tail != null)
                {
                    if (Tail.Index != tailIndex && tailIndex >= mList.Count)
                    {
                        HeadToTail();
                        SetIndexTailtoHead(tailIndex);
                        UpdatePosition();
                    }
                }
            }
        }

        mPrevPosition = changePosition;
        mIsChangeHeight = false;

        return ;
    }
    
    /// <summary>
    /// Numbers the pool from headIndex upward in list order and rebinds each cell.
    /// </summary>
    public void SetIndexHeadtoTail(int headIndex)
    {
        UIInfiniteTableCellItem item = null;
        
        int index = -1;
        for (int i = 0; i < mList.Count; ++i)
        {
            index = i + headIndex;
            item = mList[i];
            item.SetIndex(index);

            mCallback(item, index);
        }
    }

    public void SetIndexTailtoHead(int tailIndex)
    {
        UIInfiniteTableCellItem item = null;
        
        int index = -1;
        for (int i = mList.Count - 1; i >= 0; --i)
        {
            // Numbers the pool backward from tailIndex. Example: with 5 cells and tail index 12,
            // the cells get 8 through 12.
            index = tailIndex - (mList.Count - 1 - i);
            item = mList[i];
            item.SetIndex(index);
            
            mCallback(item, index);
        }
    }

    
    private void UpdatePosition()
    {
        float cellX = panel.baseClipRegion.x - (panel.baseClipRegion.z - CellWidth) * 0.5f;
        float cellY = GetFirstPositionY();

        if (Arrangement == EArrangement.Vertical)
        {
            int col = maxCol;
            for (int i = 0; i < mList.Count; ++i)
            {
                Transform item = mList[i].Target.transform;
                Vector3 pos = Vector3.zero;

                // Example: index 5 with 2 columns gives row 2 and column 1. With fixed height 100
                // the cell lands at cellY − 200.
                int row = mList[i].Index / col;
                int colIndex = mList[i].Index - col * row;
                 pos.x += cellX + colIndex * CellWidth;
                 if (mIsUseDynamicCellHeight)
                 {
                     // Dynamic mode lowers the cell by its summed center offset, which counts
                     // every entry as a separate step rather than dividing by the column count.
                     pos.y -= -cellY + GetCellPositionY(mList[i].Index);
                 }
                 else
                 {
                     pos.y -= -cellY + row * CellHeight;
                 }

                item.localPosition = pos;
                item.name = string.Format("item index:{0}", mList[i].Index);
            }
        }
        else
        {
            int row = maxRow;
            for (int i = 0; i < mList.Count; ++i)
            {
                Transform item = mList[i].Target.transform;
                Vector3 pos = Vector3.zero;

                // Horizontal fills columns top to bottom. Example: index 7 with 3 rows gives
                // column 2 and row 1.
                int col = mList[i].Index / row;
                int rowIndex = mList[i].Index - row * col;
                pos.x += cellX + col * CellWidth;
                pos.y -= -cellY + rowIndex * CellHeight;

                item.localPosition = pos;
                item.name = string.Format("item index:{0}", mList[i].Index);
            }
        }
    }

    private float GetCellPositionY(int index)
    {
        float currentHeight;
        float preHeight = 0;
        float totalHeight = 0;


        if (mIsUseDynamicCellHeight)
        {
            index = Mathf.Clamp(index, 0, mCellHeights.Count - 1);
            // Adds half of each neighbouring height between consecutive centers. Example: heights
            // 100, 60 and 80 give index 2 an offset of 50 + 30 + 30 + 40 = 150.
            for (int i = 1; i <= index; ++i)
            {
                preHeight = mCellHeights[i - 1];
                currentHeight = mCellHeights[i];
                totalHeight += preHeight / 2 + currentHeight / 2;
            }
        }
        else
        {
            // With fixed heights the offset is the entry's row * CellHeight. Example: index 3 with
            // height 100 gives 300 in one column and 100 in two. Zero or negative indices give 0.
            totalHeight = index > 0 ? CellHeight * (index / maxCol) : 0;
        }

        return totalHeight;
    }


    /// <summary>
    /// Get the current head index
    /// </summary>
    private int GetHeadIndex(float currentPosY)
    {
        int headIndex = 0;

        if (mIsUseDynamicCellHeight)
        {
            // Takes the last entry whose center, shifted by the offset, is still at or below
            // baseClipRegion.y. The scan stops at the first entry that fails.
            for (int i = 0; i < ItemCount; i++)
            {
                float cellPosY = currentPosY + GetCellPositionY(i);
                if (cellPosY <= panel.baseClipRegion.y)
                {
                    headIndex = i;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            // Counts whole rows scrolled past, times the columns. Example: an offset of −350 with
            // height 100 and 2 columns gives 3 × 2 = 6.
            headIndex = (int)(-currentPosY / CellHeight) * maxCol;
        }

        // The clamp keeps room for the full pool after the head, so the window never runs past the
        // last entry.
        return Mathf.Clamp(headIndex, 0, ItemCount - mList.Count);
    }

    /// <summary>
    /// Gets the TailIndex as a result of changing the position.
    /// </summary>
    private int GetTailIndex(float currentPosY)
    {
        int tailIndex = ItemCount - 1;

        if (mIsUseDynamicCellHeight)
        {
            // Scans backward from the last entry while the shifted center reaches baseClipRegion.y
            // + w. If the last entry already fails, the tail stays at ItemCount − 1.
            for (int i = ItemCount - 1; i >= 0; i--)
            {
                float cellPosY = currentPosY + GetCellPositionY(i);
                if (cellPosY >= panel.baseClipRegion.y + panel.baseClipRegion.w)
                {
                    tailIndex = i;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            // Counts the rows from the list top to the bottom of the viewport, rounded up, then
            // subtracts one. Example: offset −350, clip height 400, height 100 and 1 column give 8
            // − 1 = 7.
            tailIndex = Mathf.CeilToInt((-currentPosY + panel.clipRange.w) / MinCellHeight) * maxCol - 1;
        }

        return Mathf.Clamp(tailIndex, 0, ItemCount - 1);
    }

    /// <summary>
    /// Gets the UP_LEFT position of the firstCell.
    /// </summary>
    private float GetFirstPositionY()
    {
        float first = 0;

        if (mIsUseDynamicCellHeight)
        {
            // Center of a top row touching the clip's upper edge. Example: y 0, height 400, cell
            // 100 and softness 0 give 150. Dynamic mode uses the tallest height.
            first = panel.baseClipRegion.y + (panel.baseClipRegion.w - MaxCellHeight + panel.clipSoftness.y) * 0.5f;
        }
        else
        {
            first = panel.baseClipRegion.y + (panel.baseClipRegion.w - CellHeight + panel.clipSoftness.y) * 0.5f;
        }

        return first;
    }

    /// <summary>
    /// 移除Item
    /// </summary>
    public void RemoveItem(UIInfiniteTableCellItem item)
    {
        if (item.Prev != null)
        {
            item.Prev.Next = item.Next;
        }

        if (item.Next != null)
        {
            item.Next.Prev = item.Prev;
        }

        // Each cell after the removed one takes its predecessor's old index and is rebound, which
        // closes the gap in the window.
        UIInfiniteTableCellItem it = item.Next;
        int originalIndex = item.Index;
        while (it != null)
        {
            int curIndex = it.Index;
            it.SetIndex(originalIndex);
            mCallback(it, it.Index);

            originalIndex = curIndex;
            it = it.Next;
        }

        if (mIsUseDynamicCellHeight)
        {
            // In dynamic mode, item.Index is still the removed cell's own index here, because only
            // the following cells were renumbered.
            mCellHeights.RemoveAt(item.Index);
        }

        // The tail is read before removal so the test below compares against the original last
        // cell.
        UIInfiniteTableCellItem tail = Tail;
        mList.Remove(item);
        ItemCount--;

        // Once there are fewer entries than the pool size, the removed cell's object is destroyed.
        // Otherwise the cell is reused to keep the pool full.
        if (ItemCount < mMinShowCount)
        {
            GameObject.Destroy(item.Target);
        }
        else
        {
            // The reused cell goes before the head, one index lower, when the window already
            // reaches the last entry, or when the removed cell was the tail and the window was not
            // at the start. Otherwise it goes after the tail.
            if ((Head.Index != 0 && item == tail) ||
                (Tail.Index >= ItemCount - 1))
            {
                Head.Prev = item;
                item.Next = Head;
                item.Prev = null;

                item.SetIndex(Head.Index - 1);
                mList.Insert(0, item);

                BeginSpringPanel();
            }
            else
            {
                Tail.Next = item;
                item.Prev = Tail;
                item.Next = null;
                
                item.SetIndex(Tail.Index + 1);
                mList.Add(item);
            }

            mCallback(item, item.Index);
        }
        
        // The last template moves to the new final entry, and all cells are placed again.
        SetTemplate(ItemCount);
        UpdatePosition();
    }

    /// <summary>
    /// 移除末尾Item
    /// </summary>
    public void RemoveTailItem()
    {
        // Removes the last pooled cell, which is the window's tail and not necessarily the last
        // logical entry.
        RemoveItem(mList[mList.Count - 1]);
    }

    public void RemoveAll()
    {
        UIInfiniteTableCellItem item = null;
        for (int i = 0; i < mList.Count; ++i)
        {
            item = mList[i];
            // Only pooled cells are destroyed. The two templates survive for the next SetTemplate.
            GameObject.Destroy(item.Target);
        }

        // 复位数据
        mIsUseDynamicCellHeight = false;
        ItemCount = 0;
        mList.Clear();
        mCellHeights.Clear();
        mMaxCellHeight = float.MinValue;
        mMinCellHeight = float.MaxValue;
    }

    public void RemoveFirstDynamicItem()
    {
        if (mIsUseDynamicCellHeight)
        {
            if (mCellHeights.Count <= 0)
            {
                return;
            }
            // Drops the first entry's height and moves the bounds. Pooled cells keep their indices
            // and are placed again without being rebound.
            mCellHeights.RemoveAt(0);
            UpdateItemCount(-1);
            UpdatePosition();
        }
    }

    /// <summary>
    /// 从尾部添加Item
    /// </summary>
    public UIInfiniteTableCellItem AddItemBack()
    {
        UIInfiniteTableCellItem item = null;

        if (mIsUseDynamicCellHeight)
        {
            // Min and max are rebuilt from every height, including the one requested for the new
            // index mCellHeights.Count.
            mMinCellHeight = float.MaxValue;
            mMaxCellHeight = float.MinValue;
            // The new height is requested for index mCellHeights.Count, which is the entry being
            // appended.
            mCellHeights.Add(mCellHeightCallback(mCellHeights.Count));
            for (int i = 0; i < mCellHeights.Count; ++i)
            {
                mMinCellHeight = Mathf.Min(mMinCellHeight, mCellHeights[i]);
                mMaxCellHeight = Mathf.Max(mMaxCellHeight, mCellHeights[i]);
            }
        }

        // New heights can change the pool size, so it is recomputed before deciding whether a cell
        // is needed.
        UpdateDisplayCount();
        // A cell is created only while the pool is below its size. Otherwise the method returns
        // null and only the count and bounds change.
        if (mList.Count < mMinShowCount)
        {
            item = new UIInfiniteTableCellItem();

            GameObject obj = null;
            obj = NGUITools.AddChild(gameObject, TemplatePrefab);
            if (obj.GetComponent<UIDragScrollView>() == null)
            {
                obj.AddComponent<UIDragScrollView>().scrollView = this;
            }

            item.Target = obj;
            // The new cell takes the index of the entry being appended, before ItemCount is
            // incremented below.
            item.SetIndex(ItemCount);

            item.Prev = null;
            // Prev is set to the first cell, then to each cell whose index is below the new one.
            // It therefore ends on the last such cell in list order.
            foreach (UIInfiniteTableCellItem it in mList)
            {
                if (item.Prev == null || item.Index > it.Index)
                {
                    item.Prev = it;
                }
            }
            if (item.Prev != null)
            {
                item.Prev.Next = item;
            }
            item.Next = null;

            int count = mList.Count;
            mList.Insert(count, item);
        }

        UpdateItemCount(1);
        UpdatePosition();

        return item;
    }
    
    /// <summary>
    /// Changes the count and moves the last template, so the scroll bounds follow the new entry
    /// count.
    /// </summary>
    public void UpdateItemCount(int increase)
    {
        ItemCount += increase;
        SetTemplate(ItemCount);
    }

    public static Bounds CalculateRelativeWidgetBounds2(Transform root, Transform firstTemplate, Transform lastTemplate)
    {
        if (firstTemplate == null || lastTemplate == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        // Inactive widgets are included because the templates are kept inactive.
        UIWidget[] firstTemplateWidgets = firstTemplate.GetComponentsInChildren<UIWidget>(true);
        UIWidget[] lastTemplateWidgets = lastTemplate.GetComponentsInChildren<UIWidget>(true);
        System.Collections.Generic.List<UIWidget> widgetList = new System.Collections.Generic.List<UIWidget>();
        widgetList.AddRange(firstTemplateWidgets);
        widgetList.AddRange(lastTemplateWidgets);

        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        Matrix4x4 worldToLocal = root.worldToLocalMatrix;

        foreach (UIWidget w in widgetList)
        {
            // Each widget's four world corners are mapped into root's local space, and a box is
            // grown around them.
            Vector3[] corners = w.worldCorners;
            for (int j = 0; j < 4; ++j)
            {
                Vector3 v = worldToLocal.MultiplyPoint3x4(corners[j]);
                max = Vector3.Max(v, max);
                min = Vector3.Min(v, min);
            }
        }

        Bounds bounds = new Bounds(min, Vector3.zero);
        bounds.Encapsulate(max);
        return bounds;
    }

    public void ScrollToEnd(bool force = false)
    {
        // No cells or templates means there is nothing to scroll.
        if (List.Count == 0 || mFirstTemplate == null || mLastTemplate == null)
		{
			return ;
		}

        if (force)
        {
            // With force, the call is skipped only when the offset of index ItemCount stays below
            // baseClipRegion.y + w. Without force, it is skipped when ItemCount is below maxRow.
            float posY = GetCellPositionY(ItemCount);
            if (posY < panel.baseClipRegion.y + panel.baseClipRegion.w)
            {
                return;
            }
        }
        else
        {
            if (ItemCount < maxRow)
            {
                return;
            }
        }

        // Captures the zero-offset position if Start has not run yet, so the later recycle has a
        // reference point.
        if (!mIsSetFirstPosition)
        {
            mIsSetFirstPosition = true;
            mFirstPosition = mTrans.localPosition;
            mPrevPosition = mTrans.localPosition;
        }

        Vector3 pos = Vector3.zero;
        if (Arrangement == EArrangement.Vertical)
        {
            // Relative move that brings the local y to −(min.y + max.y), the far end of the
            // bounds. MoveRelative then recycles the pool for that offset.
            pos.y = -(bounds.min.y + bounds.max.y) - mTrans.localPosition.y;
        }
        else
        {
            pos.x = -bounds.max.x - bounds.min.x - mTrans.localPosition.x;
        }

        this.MoveRelative(pos);

        SetTemplate(ItemCount);
        RefreshAllCells();
    }

    public void ScrollToNearByIndex(int index, bool isSetFirstPosition = false)
    {
        if (List.Count == 0)
        {
            return;
        }

        // Optionally makes the current position the new zero offset for recycling.
        if (isSetFirstPosition)
        {
            mIsSetFirstPosition = true;
            mFirstPosition = mTrans.localPosition;
            mPrevPosition = mTrans.localPosition;
        }
        
        float posX = 0;
        float posY = 0;
        if (Arrangement == EArrangement.Vertical)
        {
            // Aims to put the entry about half a screen below the top. The target local y is its
            // offset minus (maxRow / 2) × MaxCellHeight, using integer division. Example: index
            // 10, height 100, 1 column and maxRow 4 give 1000 − 200 = 800.
            posY = -mTrans.localPosition.y + GetCellPositionY(index) - (maxRow / 2 * MaxCellHeight);
            // The target is clamped between 0 and −(min.y + max.y), so the move stays within the
            // list.
            if (mTrans.localPosition.y + posY < 0f)
            {
                posY = -mTrans.localPosition.y;
            }
            else if (mTrans.localPosition.y + posY > -(bounds.min.y + bounds.max.y))
            {
                posY = -(bounds.min.y + bounds.max.y) - mTrans.localPosition.y;
            }
        }
        else
        {
            // Horizontal target x is −CellWidth × index plus half a screen of columns. It is
            // clamped between −(max.x + min.x) and 0.
            posX = -mTrans.localPosition.x - CellWidth * index + maxCol / 2 * CellWidth;
            if (mTrans.localPosition.x + posX > 0f)
            {
                posX = -mTrans.localPosition.x;
            }
            else if (mTrans.localPosition.x + posX < -bounds.max.x - bounds.min.x)
            {
                posX = -bounds.max.x - bounds.min.x - mTrans.localPosition.x;
            }
        }

        this.MoveRelative(new Vector3(posX, posY, 0));

        SetTemplate(ItemCount);
        RefreshAllCells();
    }
}
