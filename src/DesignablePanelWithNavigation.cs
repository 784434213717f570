/*
 * Extends the designable panel with name-based navigation: each panel carries its own name plus
 * the names of the panels before and after it, and those two target names alone decide whether
 * Previous and Next are shown and whether named navigation is supported. The designer-facing
 * NavigatePrevious and NavigateNext flags of the base class are hidden and made read-only here, so
 * setting them has no effect. The Try methods are hooks a subclass can override to check its input
 * before a move, and each returns true by default.
 */
using System.ComponentModel;
using System.Windows.Forms;


namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class DesignablePanelWithNavigation : DesignablePanel, IWizardNavigation
    {
        // private attributes
        protected string pageName;
        /// <summary>
        /// A null target means there is no neighbour in that direction; any non-null value, even an
        /// empty string, counts as a target and turns the matching button on.
        /// </summary>
        protected string nextPanel;
        protected string previousPanel;

        /// <summary>
        /// Public and not assigned in this class; the WizardPanelWithNavigation constructor fills
        /// it in from its first argument.
        /// </summary>
        public WizardManager wizardManager;

        public DesignablePanelWithNavigation()
        {
        }

        /// <summary>
        /// Each Try method here returns true, so by default no navigation step is refused;
        /// overrides can validate the panel's fields first.
        /// </summary>
        public virtual bool TryNext()
        {
            // go
            return true;
        }
        public virtual bool TryPrevious()
        {
            return true;
        }
        public virtual bool TryCancel()
        {
            return true;
        }

        public virtual bool TryFinish()
        {
            return true;
        }
        [Browsable(false)]
        public virtual bool SupportNamedNavigation
        {
            get
            {
                return (nextPanel != null) || (previousPanel != null);
            }
        }
        // notify the system of the panel names
        [Browsable(false)]
        public virtual string NavigateName
        {
            get
            {
                return pageName;
            }
        }
        [Browsable(false)]
        public virtual string NavigatePreviousTarget
        {
            get
            {
                return previousPanel;
            }
        }
        [Browsable(false)]
        public virtual string NavigateNextTarget
        {
            get
            {
                return nextPanel;
            }
        }

        /// <summary>
        /// Overrides the base getter, so the protected previous field set through the base class no
        /// longer affects this panel's Previous button; only previousPanel does.
        /// </summary>
        [Browsable(false)]
        public override bool ShowNavigatePrevious
        {
            get
            {
                return previousPanel != null;
            }
        }
        [Browsable(false)]
        public override bool ShowNavigateNext
        {
            get
            {
                return nextPanel != null;
            }
        }
        // overrides to designer
        [Browsable(false)]
        public override bool NavigatePrevious
        {
            get
            {
                return ShowNavigatePrevious;
            }
            // The empty setter discards any assigned value, keeping this flag tied to whether a
            // target name is set.
            set { }
        }
        [Browsable(false)]
        public override bool NavigateNext
        {
            get
            {
                return ShowNavigateNext;
            }
            set { }
        }
        [Category("Wizard")]
        [Browsable(true)]
        [Description("Sets the name of this wizard panel for navigation purposes.  Each panelwithin a WizardController must have a unique name.")]
        public virtual string PanelName
        {
            get
            {
                return pageName;
            }
            set
            {
                pageName = value;
            }
        }

        [Description("Sets the name of the next panel in the series.  This property, if set, enablesthe SupportNamedNavigation feature and the display of the Next button withina WizardDialog")]
        [Browsable(true)]
        [Category("Wizard")]
        public virtual string NextTargetName
        {
            get
            {
                return nextPanel;
            }
            set
            {
                nextPanel = value;
            }
        }
        [Category("Wizard")]
        [Browsable(true)]
        [Description("Sets the name of the previous panel in the series.  This property, if set, enablesthe SupportNamedNavigation feature and the display of the Previous button withina WizardDialog")]
        public virtual string PreviousTargetName
        {
            get{
                return previousPanel;
            }
            set{
                previousPanel = value;
            }
        }

    }
}
