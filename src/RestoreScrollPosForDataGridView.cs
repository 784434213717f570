using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Keeps a grid's scroll position across a rebuild of its rows, as in
    /// <c>using (new RestoreScrollPosForDataGridView(grid)) { ... }</c>: the first shown row and
    /// the horizontal offset are read when it is made and put back when it is disposed.
    /// </summary>
    public class RestoreScrollPosForDataGridView : System.IDisposable
    {
        private DataGridView m_view;
        private int m_firstRow;
        private int m_horizontalOffset;

        public RestoreScrollPosForDataGridView(DataGridView view)
        {
            m_view = view;
            m_firstRow = view.FirstDisplayedScrollingRowIndex;
            m_horizontalOffset = view.HorizontalScrollingOffset;
        }

        /// <summary>
        /// A row that no longer exists, or is hidden now, leaves the vertical position as it is.
        /// </summary>
        public void Dispose()
        {
            if (m_firstRow >= 0 && m_firstRow < m_view.Rows.Count && m_view.Rows[m_firstRow].Visible)
            {
                m_view.FirstDisplayedScrollingRowIndex = m_firstRow;
            }
            m_view.HorizontalScrollingOffset = m_horizontalOffset;
        }
    }
}
