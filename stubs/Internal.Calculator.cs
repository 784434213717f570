// Host stand-in (not the real host): the Autodesk.AutoCAD.Internal.Calculator API that the plug-in calls. Members that no host issue has filled yet
// throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Calculator
{
    public class CalcEngine
    {
        public static CalcEngine GetEngine() { throw new NotImplementedException("CalcEngine.GetEngine"); }
        public bool EvaluateExpressionDisableSnap(string expression, object arg2, CalcResult result) { throw new NotImplementedException("CalcEngine.EvaluateExpressionDisableSnap"); }
    }

    public class CalcResult
    {
        public CalcResult(CalcValueType type) { throw new NotImplementedException("CalcResult..ctor"); }
    }

    public class CalcValueType
    {
        public CalcValueType() { throw new NotImplementedException("CalcValueType..ctor"); }
        public ValueTypeEnum Type { get { throw new NotImplementedException("CalcValueType.Type"); } set { throw new NotImplementedException("CalcValueType.Type"); } }
    }

    public enum ValueTypeEnum
    {
        StringType
    }

}
