namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// A text column of the Refine page's grid whose header can show marks beside its text (a
    /// formula column shows the formula mark), through a TextAndMultiImageHeaderCell.
    /// </summary>
    public class TextAndImageColumn : System.Windows.Forms.DataGridViewTextBoxColumn
    {
        public TextAndImageColumn()
        {
            HeaderCell = new TextAndMultiImageHeaderCell();
        }
    }
}
