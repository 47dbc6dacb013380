using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Provides data for an event raised when the sort direction of a column changes.
    /// </summary>
    public class ColumnSortDirectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor and never change afterwards.
        /// </summary>
        private readonly int columnIndex;
        private readonly SortOrder order;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnSortDirectionChangedEventArgs"/> class.
        /// </summary>
        public ColumnSortDirectionChangedEventArgs(int columnIndex, SortOrder order)
        {
            this.columnIndex = columnIndex;
            this.order = order;
        }

        /// <summary>
        /// Gets the index of column whose sort direction has changed.
        /// </summary>
        public int ColumnIndex
        {
            get { return columnIndex; }
        }

        /// <summary>
        /// Gets the new sort direction.
        /// </summary>
        public SortOrder Order
        {
            get { return order; }
        }
    }
}
