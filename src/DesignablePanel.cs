using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    // DesignablePanel is the base class for any WizardPanel 
    // that wants to have display and navigation properties.
    // this class is somewhat more than the window (or MDI user control) itself
    // since it holds one or more attributes for navigation and display of the wizard itself
    // you could do the same thing by implementing the IWizardPanel interface and implementing
    // your own attributes.
    // certain DesignablePanels can also support "named navigation" where they are dependent on
    // the dialog (i.e. this one) to help guide the viewing order

    public class DesignablePanel : UserControl, IWizardPanel
    {
        // we will provide a local attribute since we want them to show in the category and attribute box on the forms editor
        protected bool previous;
        /// <summary>
        /// The Show and Navigate properties share these fields. cancel has no setter in this class,
        /// so derived classes assign it directly.
        /// </summary>
        protected bool next;
        protected bool cancel;
        protected bool finish;

        public DesignablePanel()
        {
        }

        // update to navigation
        [Browsable(false)]
        public virtual bool ShowNavigatePrevious
        {
            // Hidden from the property grid; the designer edits the same value through
            // NavigatePrevious.
            get
            {
                return previous;
            }
        }
        [Browsable(false)]
        public virtual bool ShowNavigateNext
        {
            get
            {
                return next;
            }
        }
        [Browsable(false)]
        public virtual bool ShowNavigateCancel
        {
            get
            {
                return cancel;
            }
        }
        [Browsable(false)]
        public virtual bool ShowNavigateFinish
        {
            get
            {
                return finish;
            }
        }

        /// <summary>
        /// Always true here; a derived panel can override it to return false.
        /// </summary>
        [Browsable(false)]
        public virtual bool EnableNavigateNext
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shown in the Wizard category so the designer can set which buttons a panel shows. Each
        /// setter writes the field that the matching Show property reads.
        /// </summary>
        [Category("Wizard")]
        [Browsable(true)]
        [Description("Determines if the Previous button is activated when this panel is displayed")]
        public virtual bool NavigatePrevious
        {
            get
            {
                return previous;
            }
            set
            {
                previous = value;
            }
        }
        [Description("Determines if the Next button is activated when this panel is displayed")]
        [Category("Wizard")]
        [Browsable(true)]
        public virtual bool NavigateNext
        {
            get
            {
                return next;
            }
            set
            {
                next = value;
            }
        }
        /// <summary>
        /// There is no designer property for Cancel, so ShowNavigateCancel reflects only what a
        /// derived class stores in cancel.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard")]
        [Description("Determines if the Finish button is activated when this panel is displayed")]
        public virtual bool NavigateFinish
        {
            get
            {
                return finish;
            }
            set
            {
                finish = value;
            }
        }
        

        public virtual void InitPanel()
        {
            // do not clear the input fields
        }


        public virtual void BackPanel()
        {
            // do not clear the input fields
        }
    }
}
