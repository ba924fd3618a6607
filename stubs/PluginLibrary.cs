// Stand-in for the host program's plug-in library, which can't be had here: only the members
// that the SCCM plug-in and the example host call.
using System;
using System.Windows.Forms;
using CatChecker.DataContainer;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginLibrary
{
    public delegate void StateChangedEventHandler(String name, state state);

    /// <summary>Implemented by the host; the plug-in only passes it on.</summary>
    public interface ICallback
    {
    }

    public interface IPlugin
    {
        String name { get; }
        String description { get; }
        state state { get; }
        event StateChangedEventHandler StateChanged;
        IPluginControl control { get; set; }
        void Start(ICallback callback, ref Form frm, ref LoginItem id);
        void initUI();
        void resetUI();
        void resetPluginState();
    }

    public interface IPluginControl
    {
        ICallback myPlugin { get; set; }
        XMLConfParser conf { get; set; }
        mainDialog parentContainer { get; set; }
    }

    public abstract class AbstractPlugin
    {
        /// <summary>Empties the control's tree: texts, state viewers and grids.</summary>
        public void resetUI(Control control)
        {
            if (control is TextBox)
                control.Text = "";
            else if (control is StateViewer)
                ((StateViewer)control).state = state.notVisited;
            else if (control is DataGridView)
                ((DataGridView)control).DataSource = null;
            foreach (Control child in control.Controls)
                resetUI(child);
        }
    }
}
