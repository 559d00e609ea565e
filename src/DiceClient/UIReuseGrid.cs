// The game's own recycled-cell list: holds the data items of a scrolling list and shows them in
// cells copied from one cell prefab, placed under this object.
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Holds the data of a list (DataList) and the cells that show it (CellListData). Callers set
    /// m_ScrollViewPrefab to the cell template, call InitData once, then ClearItem, AddItem for
    /// each item and UpdateAllCellData to draw.
    ///
    /// A cell is a copy of the template under this object with a UIReuseScrollViewCell on it;
    /// the grid gives it its data index and calls UpdateData with the item. Nothing is rendered
    /// here, so there is no visible window to recycle cells through: the grid keeps one cell per
    /// data item, laid out one after another, and keeps spare cells hidden for the next fill.
    /// </summary>
    public class UIReuseGrid : MonoBehaviour
    {
        public enum Arrangement
        {
            Vertical,
            Horizontal,
        }

        /// <summary>
        /// The cell template. It is only copied, so it is hidden once cells are made from it.
        /// </summary>
        public GameObject m_ScrollViewPrefab;

        /// <summary>
        /// The scroll view that moves this grid; ClearItem resets its position.
        /// </summary>
        public UIReuseScrollView m_ReuseScrollView;

        public Arrangement arrangement = Arrangement.Vertical;
        public float cellWidth = 200f;
        public float cellHeight = 200f;

        private List<IReuseCellData> mDataList = new List<IReuseCellData>();

        // Cells in use; cell i shows mDataList[i].
        private List<UIReuseScrollViewCell> mCells = new List<UIReuseScrollViewCell>();

        // Hidden cells kept for the next fill.
        private List<UIReuseScrollViewCell> mSpareCells = new List<UIReuseScrollViewCell>();

        // The template the cells were copied from; cells of an older template are dropped.
        private GameObject mCellTemplate;

        /// <summary>
        /// Number of data items in the list.
        /// </summary>
        public int MaxCellData
        {
            get { return mDataList.Count; }
        }

        public List<IReuseCellData> DataList
        {
            get { return mDataList; }
        }

        /// <summary>
        /// The cells that show an item, in data order.
        /// </summary>
        public UIReuseScrollViewCell[] CellListData
        {
            get { return mCells.ToArray(); }
        }

        /// <summary>
        /// Starts the list over with the current template: cells made from an older template are
        /// destroyed and the data is replaced by datas (or emptied when datas is null).
        /// </summary>
        public void InitData(List<IReuseCellData> datas = null)
        {
            DestroyCells();
            mCellTemplate = m_ScrollViewPrefab;
            HideTemplate();

            mDataList.Clear();
            if (datas != null)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    AddItem(datas[i], false);
                }
                UpdateAllCellData();
            }
        }

        /// <summary>
        /// Appends an item; its Index becomes its place in DataList. With updateNow its cell is
        /// drawn at once, otherwise on the next UpdateAllCellData.
        /// </summary>
        public void AddItem(IReuseCellData data, bool updateNow = true)
        {
            data.Index = mDataList.Count;
            mDataList.Add(data);

            if (updateNow)
            {
                UpdateCell(data.Index);
            }
        }

        /// <summary>
        /// Empties the list and hides its cells; with resetPosition the scroll view goes back to
        /// its start.
        /// </summary>
        public void ClearItem(bool resetPosition = true)
        {
            mDataList.Clear();

            for (int i = 0; i < mCells.Count; i++)
            {
                ReleaseCell(mCells[i]);
            }
            mCells.Clear();

            if (resetPosition && m_ReuseScrollView != null)
            {
                m_ReuseScrollView.ResetPosition();
            }
        }

        /// <summary>
        /// Draws every item again in its cell, making cells for new items and hiding the cells
        /// of items that are gone.
        /// </summary>
        public void UpdateAllCellData()
        {
            while (mCells.Count > mDataList.Count)
            {
                int last = mCells.Count - 1;
                ReleaseCell(mCells[last]);
                mCells.RemoveAt(last);
            }

            for (int i = 0; i < mDataList.Count; i++)
            {
                UpdateCell(i);
            }
        }

        /// <summary>
        /// The cell that shows the item with this data index, or null when none does.
        /// </summary>
        public UIReuseScrollViewCell GetCell(int index)
        {
            for (int i = 0; i < mCells.Count; i++)
            {
                if (mCells[i] != null && mCells[i].Index == index)
                    return mCells[i];
            }
            return null;
        }

        /// <summary>
        /// The cell that shows the item with this data index when it is on screen (active),
        /// otherwise null.
        /// </summary>
        public UIReuseScrollViewCell GetScrViewCell(int index)
        {
            UIReuseScrollViewCell cell = GetCell(index);
            if (cell != null && cell.gameObject.activeInHierarchy)
                return cell;
            return null;
        }

        private void UpdateCell(int index)
        {
            if (index < 0 || index >= mDataList.Count)
                return;

            if (mCellTemplate != m_ScrollViewPrefab)
            {
                // The template was replaced without InitData: cells of the old one go.
                DestroyCells();
                mCellTemplate = m_ScrollViewPrefab;
            }

            while (mCells.Count <= index)
            {
                int next = mCells.Count;
                UIReuseScrollViewCell newCell = TakeCell(mDataList[next]);
                if (newCell == null)
                    return;
                mCells.Add(newCell);
                if (next < index)
                    DrawCell(next);
            }

            DrawCell(index);
        }

        private void DrawCell(int index)
        {
            UIReuseScrollViewCell cell = mCells[index];
            Place(cell, index);
            cell.SetIndex(index);
            cell.UpdateData(mDataList[index]);
        }

        private void Place(UIReuseScrollViewCell cell, int index)
        {
            Transform t = cell.transform;
            if (arrangement == Arrangement.Horizontal)
                t.localPosition = new Vector3(cellWidth * index, 0f, 0f);
            else
                t.localPosition = new Vector3(0f, -cellHeight * index, 0f);
        }

        /// <summary>
        /// A spare cell, or a new copy of the template.
        /// </summary>
        private UIReuseScrollViewCell TakeCell(IReuseCellData data)
        {
            UIReuseScrollViewCell cell = null;
            if (mSpareCells.Count > 0)
            {
                cell = mSpareCells[mSpareCells.Count - 1];
                mSpareCells.RemoveAt(mSpareCells.Count - 1);
                cell.gameObject.SetActive(true);
                return cell;
            }

            if (m_ScrollViewPrefab == null)
            {
                Debug.LogError("UIReuseGrid: no cell prefab set on " + name);
                return null;
            }

            HideTemplate();

            GameObject go = Object.Instantiate(m_ScrollViewPrefab);
            go.name = m_ScrollViewPrefab.name;
            Transform t = go.transform;
            t.parent = transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = gameObject.layer;
            go.SetActive(true);

            cell = FindCell(go, data);
            if (cell == null)
            {
                Debug.LogError("UIReuseGrid: the cell prefab " + m_ScrollViewPrefab.name + " has no UIReuseScrollViewCell");
                Object.Destroy(go);
            }
            return cell;
        }

        /// <summary>
        /// The cell component of a template copy. Each cell class is named after its data class
        /// without the "Data" ending (UIPostItemData is shown by UIPostItem), so that class is
        /// asked for first; otherwise any UIReuseScrollViewCell on the copy is taken.
        /// </summary>
        private static UIReuseScrollViewCell FindCell(GameObject go, IReuseCellData data)
        {
            System.Type cellType = CellTypeOf(data);
            if (cellType != null)
            {
                UIReuseScrollViewCell cell = go.GetComponent(cellType) as UIReuseScrollViewCell;
                if (cell != null)
                    return cell;
            }

            UIReuseScrollViewCell[] cells = go.GetComponents<UIReuseScrollViewCell>();
            if (cells != null && cells.Length > 0)
                return cells[0];
            return null;
        }

        private static Dictionary<System.Type, System.Type> sCellTypes = new Dictionary<System.Type, System.Type>();

        private static System.Type CellTypeOf(IReuseCellData data)
        {
            if (data == null)
                return null;

            System.Type dataType = data.GetType();
            System.Type cellType;
            if (sCellTypes.TryGetValue(dataType, out cellType))
                return cellType;

            cellType = null;
            string fullName = dataType.FullName;
            if (fullName.EndsWith("Data"))
            {
                System.Type found = dataType.Assembly.GetType(fullName.Substring(0, fullName.Length - "Data".Length));
                if (found != null && found.IsSubclassOf(typeof(UIReuseScrollViewCell)) && !found.IsAbstract)
                    cellType = found;
            }
            sCellTypes[dataType] = cellType;
            return cellType;
        }

        private void HideTemplate()
        {
            if (m_ScrollViewPrefab != null && m_ScrollViewPrefab.activeSelf)
                m_ScrollViewPrefab.SetActive(false);
        }

        private void ReleaseCell(UIReuseScrollViewCell cell)
        {
            if (cell == null)
                return;

            cell.SetIndex(-1);
            cell.gameObject.SetActive(false);
            mSpareCells.Add(cell);
        }

        private void DestroyCells()
        {
            for (int i = 0; i < mCells.Count; i++)
            {
                if (mCells[i] != null)
                    Object.Destroy(mCells[i].gameObject);
            }
            for (int i = 0; i < mSpareCells.Count; i++)
            {
                if (mSpareCells[i] != null)
                    Object.Destroy(mSpareCells[i].gameObject);
            }
            mCells.Clear();
            mSpareCells.Clear();
        }
    }
}
