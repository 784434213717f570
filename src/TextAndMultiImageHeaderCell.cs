using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// A column header that draws small images, such as the filter, formula and external data
    /// marks, at its left in the order they were added, and its text after them. Each image has a
    /// name, so a mark can be replaced or removed on its own.
    /// </summary>
    public class TextAndMultiImageHeaderCell : System.Windows.Forms.DataGridViewColumnHeaderCell
    {
        private const int kGap = 2;
        private List<KeyValuePair<string, Image>> m_images = new List<KeyValuePair<string, Image>>();

        public TextAndMultiImageHeaderCell()
        {
        }

        /// <summary>
        /// Adds the image, or replaces the one already added under this name.
        /// </summary>
        public void AddImage(string name, Image image)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                m_images[index] = new KeyValuePair<string, Image>(name, image);
            }
            else
            {
                m_images.Add(new KeyValuePair<string, Image>(name, image));
            }
        }

        /// <summary>
        /// Removing a name that was never added does nothing.
        /// </summary>
        public void RemoveImage(string name)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                m_images.RemoveAt(index);
            }
        }

        private int IndexOf(string name)
        {
            return m_images.FindIndex(delegate(KeyValuePair<string, Image> pair) { return pair.Key == name; });
        }

        /// <summary>
        /// The grid clones header cells, for example when it copies a column; the copy keeps the
        /// images.
        /// </summary>
        public override object Clone()
        {
            TextAndMultiImageHeaderCell cell = (TextAndMultiImageHeaderCell)base.Clone();
            cell.m_images = new List<KeyValuePair<string, Image>>(m_images);
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The text is moved right by the width the images take.
            int imagesWidth = 0;
            foreach (KeyValuePair<string, Image> pair in m_images)
            {
                imagesWidth += pair.Value.Width + kGap;
            }
            DataGridViewCellStyle style = new DataGridViewCellStyle(cellStyle);
            style.Padding = new Padding(cellStyle.Padding.Left + imagesWidth, cellStyle.Padding.Top,
                cellStyle.Padding.Right, cellStyle.Padding.Bottom);

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
                errorText, style, advancedBorderStyle, paintParts);

            int x = cellBounds.Left + cellStyle.Padding.Left + kGap;
            foreach (KeyValuePair<string, Image> pair in m_images)
            {
                Image image = pair.Value;
                graphics.DrawImage(image, x, cellBounds.Top + (cellBounds.Height - image.Height) / 2, image.Width, image.Height);
                x += image.Width + kGap;
            }
        }
    }
}
