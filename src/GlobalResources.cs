using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public static class GlobalResources
    {
        public static Image DE_sort_descending { get { throw new NotImplementedException("GlobalResources.DE_sort_descending"); } }
        public static Image DE_sort_ascending { get { throw new NotImplementedException("GlobalResources.DE_sort_ascending"); } }
        public static Image DE_formula_column { get { throw new NotImplementedException("GlobalResources.DE_formula_column"); } }
        public static Image DE_filter_column { get { throw new NotImplementedException("GlobalResources.DE_filter_column"); } }
        public static Image DE_remove_filter { get { throw new NotImplementedException("GlobalResources.DE_remove_filter"); } }
        public static Image DE_copyclip { get { throw new NotImplementedException("GlobalResources.DE_copyclip"); } }
        public static Image DE_preview { get { throw new NotImplementedException("GlobalResources.DE_preview"); } }
        public static Image DE_link_external_data { get { throw new NotImplementedException("GlobalResources.DE_link_external_data"); } }
    }
}
