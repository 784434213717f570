namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Data model used for in memory save this step choice. Multi-panel only need one
    /// of this independent structure. Should put into model instead of here, but it makes
    /// code less tidy to doen't follow what it should be.
    /// 
    /// We should never assume the data is correct or contains what we need. It's convenient
    /// to use C# collection, but it should always totally replaceable by some other thing in
    /// futre without any changes to caller. That way we secure our flexibility and minimum
    /// damage happens whenever we make changes. A lot of cases we abuse our utilities for
    /// storage. At least at maximum flexibility we have less trap and discomfort to use.
    /// </summary>
    public class AdditionalSettings
    {
        /// <summary>
        /// Flag values are powers of two so settings can be combined with bitwise OR; None (0)
        /// means no flag is set.
        /// </summary>
        public enum ExtractSetting
        {
            None = 0,
            Block = 0x01,
            Xref = 0x02,
            XrefInBlock = 0x04,
        }

        /// <summary>
        /// Also flag values; Drawing and ModelSpace have separate bits.
        /// </summary>
        public enum ExtractScope
        {
            None = 0,
            ModelSpace = 0x01,
            Drawing = 0x02,
        }

        public ExtractSetting m_Setting;
        public ExtractScope m_Scope;
    }
}
