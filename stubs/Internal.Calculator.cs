// Host stand-in (not the real host): the host's calculator as InsertFormulaDialog checks a formula with it. The
// arithmetic (numbers, + - * /, parentheses) is handed to System.Data's expression evaluator (DataTable.Compute); an
// expression whose value is no number does not evaluate.
using System;
using System.Data;
using System.Globalization;

namespace Autodesk.AutoCAD.Internal.Calculator
{
    public class CalcEngine
    {
        static readonly CalcEngine s_engine = new CalcEngine();

        public static CalcEngine GetEngine() { return s_engine; }

        /// <summary>True when the expression evaluates to a number; the result then holds it as text (StringType).</summary>
        public bool EvaluateExpressionDisableSnap(string expression, object arg2, CalcResult result)
        {
            object value;
            try
            {
                value = new DataTable().Compute(expression, "");
            }
            catch (Exception)
            {
                return false;
            }
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.Int32: case TypeCode.Int64: case TypeCode.Decimal: case TypeCode.Double: case TypeCode.Single:
                    result.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                    return true;
            }
            return false;
        }
    }

    public class CalcResult
    {
        public CalcResult(CalcValueType type) { ValueType = type; }

        internal readonly CalcValueType ValueType;
        internal string Value;
    }

    public class CalcValueType
    {
        public CalcValueType() { }

        public ValueTypeEnum Type { get; set; }
    }

    public enum ValueTypeEnum
    {
        StringType
    }
}
