using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The dialog that hosts the views (the base of the main form). Toolbar items of a view may call its
    /// handlers, which act on the view it shows.
    /// </summary>
    public abstract class EmilDialog : Form
    {
        /// <summary>
        /// The view shown now; null if none.
        /// </summary>
        public abstract CommonView CurrentView { get; }

        /// <summary>
        /// Adds an EPICS demand to the signal group the shown view edits: a public transport or a pedestrian
        /// demand if the clicked item says so by its text, else an individual traffic demand.
        /// </summary>
        /// <param name="sender">The clicked toolbar or menu item.</param>
        /// <param name="e">Event data.</param>
        public void ContextMenuAddDemand(object sender, EventArgs e)
        {
            EditSignalGroupView view = CurrentView as EditSignalGroupView;
            ToolStripItem item = sender as ToolStripItem;
            if (view == null || item == null)
            {
                return;
            }

            Type demandType;
            if (item.Text == Translator.DoBalanceTranslation("Add public transport demand"))
            {
                demandType = typeof(EpicsPTDemand);
            }
            else if (item.Text == Translator.DoBalanceTranslation("Add pedestrian demand"))
            {
                demandType = typeof(EpicsPedDemand);
            }
            else
            {
                demandType = typeof(EpicsITDemand);
            }
            view.AddDemand(demandType);
        }
    }
}
