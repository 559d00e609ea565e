// The game's own base for a row of a recycled list (UIReuseGrid): one cell object shows one data
// item at a time and is told which one through UpdateData.
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Base of every cell a UIReuseGrid creates from its cell prefab. The grid sets the data
    /// index the cell shows and then calls UpdateData with that item; derived cells draw the
    /// item in UpdateData.
    /// </summary>
    public abstract class UIReuseScrollViewCell : MonoBehaviour
    {
        private int mIndex = -1;

        /// <summary>
        /// Index in the grid's data list of the item this cell shows; -1 while it shows none.
        /// </summary>
        public virtual int Index
        {
            get { return mIndex; }
        }

        /// <summary>
        /// Called by the grid before UpdateData, so Index is right inside UpdateData.
        /// </summary>
        public void SetIndex(int index)
        {
            mIndex = index;
        }

        /// <summary>
        /// Draws the given item. Every cell type casts it to its own data class.
        /// </summary>
        public abstract void UpdateData(IReuseCellData CellData);
    }
}
