/*
 * Builds the plug-in's tab as a WinForms control: a status row of text and state viewer at the
 * top, and under it a tab control whose four sub-tabs each hold their own status row above a
 * read-only grid. The constructor fills the three arrays together, so one index picks the same
 * sub-tab in each, and the getters hand those controls out by that index. Callers fill the
 * controls through the Update methods and mark a sub-tab's header through
 * pluginStateHandler_StateChanged, which finds the page by its Name.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginLibrary;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginSccm
{
    /// <summary>
    /// The plug-in's tab: WMI availability at the top, below it one sub-tab each for installed
    /// software, security patches, advertisements and planned installations.
    /// </summary>
    public class SccmPluginControl : UserControl, IPluginControl
    {
        /// <summary>
        /// The three delegate types take the same parameters as UpdateControl, UpdateStateviewer
        /// and UpdateDataGridView, so each method can be wrapped in its matching type.
        /// </summary>
        public delegate void UpdateTextHandler(Control control, String text);
        public delegate void UpdateStateviewHandler(StateViewer stateViewer, state state);
        public delegate void UpdateDataGridViewHandler(DataGridView dataGridView, DataTable data);

        private ICallback m_myPlugin;
        private XMLConfParser m_conf;
        private mainDialog m_parentContainer;

        private TextBox m_txtStatus = new TextBox();
        private StateViewer m_stvStatus = new StateViewer();
        private TabControl m_tabControl = new TabControl();
        // one status text, state viewer and grid a sub-tab, in the order of the tab names below
        private TextBox[] m_txtTabStatus = new TextBox[4];
        private StateViewer[] m_stvTabStatus = new StateViewer[4];
        private DataGridView[] m_dgvTab = new DataGridView[4];

        public SccmPluginControl()
        {
            // names are the keys that pluginStateHandler_StateChanged looks pages up by, and texts
            // are the shown captions; both must keep the order and the length of four of the
            // control arrays.
            String[] names = { "tabInstalledSoftware", "tabSecurityPatches", "tabAdvertisements", "tabPlannedInstallations" };
            String[] texts = { "Installed software", "Security patches", "Advertisements", "Planned installations" };

            // one plain coloured square a state, in the order of the state enum
            m_tabControl.ImageList = new ImageList();
            // Image i is drawn in the i-th colour, so casting a state to int selects its square;
            // reordering these colours moves every header's colour against the state enum.
            foreach (Color color in new Color[] { Color.LightGray, Color.DarkGray, Color.LimeGreen, Color.Gold, Color.Tomato })
            {
                Bitmap square = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(square))
                    graphics.Clear(color);
                m_tabControl.ImageList.Images.Add(square);
            }

            for (int i = 0; i < names.Length; i++)
            {
                TabPage tab = new TabPage(texts[i]);
                tab.Name = names[i];
                m_txtTabStatus[i] = new TextBox();
                m_stvTabStatus[i] = new StateViewer();
                m_dgvTab[i] = new DataGridView();
                // Without the blank new-row line, a bound table shows only its own rows.
                m_dgvTab[i].ReadOnly = true;
                m_dgvTab[i].AllowUserToAddRows = false;
                m_dgvTab[i].Dock = DockStyle.Fill;
                // The Fill grid goes in before the status row because WinForms docks from the last
                // added control to the first, so the first one added gets the space left over; the
                // other way round, the grid would cover the row.
                tab.Controls.Add(m_dgvTab[i]);
                addStatusRow(tab, m_txtTabStatus[i], m_stvTabStatus[i]);
                m_tabControl.TabPages.Add(tab);
            }
            m_tabControl.Dock = DockStyle.Fill;
            Controls.Add(m_tabControl);
            addStatusRow(this, m_txtStatus, m_stvStatus);
        }

        /// <summary>A row at the parent's top: the state viewer on the left, the text beside it.</summary>
        private void addStatusRow(Control parent, TextBox txt, StateViewer stv)
        {
            Panel row = new Panel();
            row.Height = 24;
            row.Dock = DockStyle.Top;
            txt.ReadOnly = true;
            txt.Dock = DockStyle.Fill;
            stv.Width = 90;
            stv.Dock = DockStyle.Left;
            // Same rule: the text box is added first so the viewer takes its 90 pixels on the left
            // and the text fills the rest.
            row.Controls.Add(txt);
            row.Controls.Add(stv);
            parent.Controls.Add(row);
        }

        #region IPluginControl Member

        public ICallback myPlugin
        {
            get { return m_myPlugin; }
            set { m_myPlugin = value; }
        }

        public XMLConfParser conf
        {
            get { return m_conf; }
            set { m_conf = value; }
        }

        public mainDialog parentContainer
        {
            get { return m_parentContainer; }
            set { m_parentContainer = value; }
        }

        #endregion

        #region updates

        public void UpdateControl(Control control, String text)
        {
            control.Text = text;
        }

        public void UpdateStateviewer(StateViewer stateViewer, state state)
        {
            stateViewer.state = state;
        }

        public void UpdateDataGridView(DataGridView dataGridView, DataTable data)
        {
            // A null table unbinds the grid and clears it.
            dataGridView.DataSource = data;
        }

        /// <summary>Shows the state on the header of the sub-tab of that name.</summary>
        public void pluginStateHandler_StateChanged(String name, state state)
        {
            // The string indexer matches a page's Name, such as tabAdvertisements, not its
            // caption, and gives null for a name no page has, so setting ImageIndex then throws
            // NullReferenceException.
            m_tabControl.TabPages[name].ImageIndex = (int)state;
        }

        #endregion

        #region getters

        public TextBox getTxtStatus() { return m_txtStatus; }
        public StateViewer getStvStatus() { return m_stvStatus; }

        /// <summary>
        /// Index 0 is Installed software, 1 Security patches, 2 Advertisements and 3 Planned
        /// installations, as in the constructor's names.
        /// </summary>
        public TextBox getTxtInstalledSoftwareStatus() { return m_txtTabStatus[0]; }
        public StateViewer getStvInstalledSoftwareStatus() { return m_stvTabStatus[0]; }
        public DataGridView getDgvInstalledSoftware() { return m_dgvTab[0]; }

        public TextBox getTxtSecurityPatchesStatus() { return m_txtTabStatus[1]; }
        public StateViewer getStvSecurityPatchesStatus() { return m_stvTabStatus[1]; }
        public DataGridView getDgvSecurityPatches() { return m_dgvTab[1]; }

        public TextBox getTxtAdvertisementsStatus() { return m_txtTabStatus[2]; }
        public StateViewer getStvAdvertisementsStatus() { return m_stvTabStatus[2]; }
        public DataGridView getDgvAdvertisements() { return m_dgvTab[2]; }

        public TextBox getTxtPlannedInstallationsStatus() { return m_txtTabStatus[3]; }
        public StateViewer getStvPlannedInstallationsStatus() { return m_stvTabStatus[3]; }
        public DataGridView getDgvPlannedInstallations() { return m_dgvTab[3]; }

        #endregion
    }
}
