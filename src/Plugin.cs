/*
 * Connects a set of SCCM-related test results to one tab page in the main dialog and keeps a
 * single merged state for the plugin. Start stores the callback, form and login item and registers
 * the result listeners, and initUI then builds the SccmPluginControl and adds it as a tab. Each
 * result handler first merges the result's state into m_state, which can raise StateChanged. It
 * then marks the matching configuration tab and pushes message text, state-viewer state and table
 * data to the control through Invoke. Start has to run before initUI because initUI reads
 * m_callback and m_frm, and the handlers use the control that initUI creates.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CatChecker.Library.Log;
using CatChecker.Library.StateViewer;
using CatChecker.Library.CatCheckerDataSet;
using CatChecker.PluginLibrary;
using CatChecker.DataContainer;
using CatChecker.UserInterface.Main;
using CatChecker.Library;
using CatChecker.TestLibrary;

namespace CatChecker.PluginSccm
{
    public class Plugin : AbstractPlugin, IPlugin
    {
        

        private Form m_frm;
        private ICallback m_callback = null;
        private LoginItem m_loginItem;
        /// <summary>
        /// Starts at notVisited, changes only through updatePluginState, and goes back to
        /// notVisited through resetPluginState.
        /// </summary>
        private state m_state = state.notVisited;
        private ILogger logger = LoggerFactory.getInstance(typeof(Plugin));

        public Plugin()
            : base()
        {
        }

        public string description
        {
            get { return "SCCM"; }
        }

        public string name
        {
            // Besides naming the tab, this value is the sender passed with StateChanged, and in
            // lower case ("sccm") it is the first argument to XMLConfParser in initUI, so renaming
            // it affects both.
            get { return "Sccm"; }
        }

        public state state
        {
            get { return m_state; }
        }

        /// <summary>
        /// Each listener is created and subscribed in registerTestStateListener; the fields keep
        /// those instances referenced by the plugin.
        /// </summary>
        private TestResultListener wmiAvailabilityTestListener = null;
        private TestResultListener wmiSCCMISoftwareTestListener = null;
        private TestResultListener wmiSCCMIPatchesTestListener = null;
        private TestResultListener wmiSCCMSoftwareAdvertisementsTestListener = null;
        private TestResultListener wmiSCCMSchedulesTestListener = null;

        private event StateChangedEventHandler StateChangedEvent;

        /// <summary>
        /// Explicit accessors forward to the private event so that updatePluginState can test it
        /// for null and raise it directly.
        /// </summary>
        public event StateChangedEventHandler StateChanged
        {
            add { StateChangedEvent += value; }
            remove { StateChangedEvent -= value; }
        }

        /// <summary>
        /// Merges a test result into the overall plugin state. From notVisited or inactive the
        /// incoming state is always taken. From ok a warning or an error is taken, from warning only
        /// an error, so warning then ok stays warning. Once error is reached later results never
        /// change it. A change is announced through StateChanged with the plugin name.
        /// </summary>
        private void updatePluginState(state state)
        {
            // Captured so the event fires only on a real change: a second warning while already at
            // warning leaves oldState equal to m_state and raises nothing.
            state oldState = m_state;

            // Any incoming state is taken here, including ok or inactive, so a first ok result
            // moves the plugin from notVisited to ok.
            if (m_state == state.notVisited)
            {
                this.m_state = state;
            }
            else if (m_state == state.inactive)
            {
                this.m_state = state;
            }
            else if (m_state == state.warning && state == state.error)
            {
                m_state = state.error;
            }
            else if (m_state == state.ok && (state == state.warning || state == state.error))
            {
                m_state = state;
            }
            // Example: notVisited, then ok raises ("Sccm", ok), then warning raises ("Sccm",
            // warning), then ok raises nothing because warning is kept.
            if (m_state != oldState && StateChangedEvent != null)
                StateChangedEvent(name, m_state);
        }

        #region IPlugin Member
        private IPluginControl m_control;


        public IPluginControl control
        {
            get { return m_control; }
            set { m_control = value; }
        }

        /// <summary>
        /// frm is only stored, although it is passed by ref, and it must be a mainDialog because
        /// registerTestStateListener casts it; that call is made here, so listeners exist from
        /// Start onward.
        /// </summary>
        public void Start(ICallback callback, ref Form frm, ref LoginItem id)
        {
            m_callback = callback;
            m_frm = frm;
            m_loginItem = id;
            registerTestStateListener();

        }

        public void initUI()
        {
            control = new SccmPluginControl();
            control.myPlugin = m_callback;
            // Reads the configuration keyed by the lower-cased plugin name; the second argument is
            // passed as false.
            control.conf = new XMLConfParser(name.ToLower(), false);
            control.parentContainer = (mainDialog)m_frm;
            // addTabPage takes its control by ref, and a cast expression can't be passed by ref,
            // so the control goes through this local first.
            UserControl userControl = (UserControl)control;
            ((mainDialog)m_frm).addTabPage(ref userControl, name, description);
        }

        public void resetUI()
        {
            // Passes the control to the inherited overload that takes a Control, then clears the
            // merged state.
            resetUI((Control)m_control);
            resetPluginState();
        }

        public void resetPluginState()
        {
            // StateChanged is not raised here, so subscribers keep the old state until the next
            // result; that result is then taken whatever it is, because of the notVisited branch.
            m_state = state.notVisited;
        }

        #endregion

        public void registerTestStateListener()
        {
            // Each block follows the same steps: create a listener, attach its handler, fetch the
            // test configuration by id, and hand the listener to the dialog only if a
            // configuration came back. A listener whose configuration is null stays attached to
            // its handler but is never registered.
            wmiAvailabilityTestListener = new TestResultListener();
            wmiAvailabilityTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiAvailabilityTestdata);
            wmiAvailabilityTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(0x04);
            if (wmiAvailabilityTestListener.testConfiguration != null)
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiAvailabilityTestListener);

            wmiSCCMISoftwareTestListener = new TestResultListener();
            wmiSCCMISoftwareTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiSCCMInstalledSoftwareTestdata);
            wmiSCCMISoftwareTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(0x1a);
            if (wmiSCCMISoftwareTestListener.testConfiguration != null)
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiSCCMISoftwareTestListener);

            wmiSCCMIPatchesTestListener = new TestResultListener();
            wmiSCCMIPatchesTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiSCCMInstalledPatchesTestdata);
            wmiSCCMIPatchesTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(0x1b);
            if (wmiSCCMIPatchesTestListener.testConfiguration != null)
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiSCCMIPatchesTestListener);

            wmiSCCMSoftwareAdvertisementsTestListener = new TestResultListener();
            wmiSCCMSoftwareAdvertisementsTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiSCCMSoftwareAdvertisementsTestdata);
            wmiSCCMSoftwareAdvertisementsTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(0x1c);
            if (wmiSCCMSoftwareAdvertisementsTestListener.testConfiguration != null)
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiSCCMSoftwareAdvertisementsTestListener);

            wmiSCCMSchedulesTestListener = new TestResultListener();
            wmiSCCMSchedulesTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiSCCMSchedulesTestdata);
            wmiSCCMSchedulesTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(0x1d);
            if (wmiSCCMSchedulesTestListener.testConfiguration != null)
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiSCCMSchedulesTestListener);
        }

        /// <summary>
        /// Forwards a configuration tab name, such as "tabInstalledSoftware", together with a state
        /// to the control's handler, so that tab can show its own state beside the plugin-wide one.
        /// </summary>
        public void updateKonfigurationTabState(String name, state state)
        {
            SccmPluginControl uiPointer = (SccmPluginControl)control;
            uiPointer.pluginStateHandler_StateChanged(name, state);

        }

        /// <summary>
        /// Updates only the status text and state viewer; unlike the other handlers it marks no
        /// configuration tab and shows no table, and it catches only InvalidOperationException, so
        /// any other exception goes back to the caller.
        /// </summary>
        public void setWmiAvailabilityTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            Hashtable resultData = (Hashtable)testResult.resultData;

            SccmPluginControl uiPointer = (SccmPluginControl)control;
            try
            {
                // The plugin state is merged before any UI call, so it counts even if the Invoke
                // calls below throw.
                updatePluginState(testResult.state);
                // Control.Invoke runs the delegate on the control's UI thread and waits for it;
                // the object array must match the handler's parameters in order, target control
                // first and then the value.
                uiPointer.Invoke(new SccmPluginControl.UpdateTextHandler(uiPointer.UpdateControl), new object[] { uiPointer.getTxtStatus(), testResult.message });
                uiPointer.Invoke(new SccmPluginControl.UpdateStateviewHandler(uiPointer.UpdateStateviewer), new object[] { uiPointer.getStvStatus(), testResult.state });
            }
            catch (InvalidOperationException e)
            {
                //ignore this if for some reasons a
                //context change occures in the dialog
            }
        }

        /// <summary>
        /// Same sequence as the other SCCM handlers: merge the state, mark the configuration tab,
        /// then update text, state viewer and table.
        /// </summary>
        public void setWmiSCCMInstalledSoftwareTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {

            SccmPluginControl uiPointer = (SccmPluginControl)control;

            try
            {
                updatePluginState(testResult.state);
                updateKonfigurationTabState("tabInstalledSoftware", testResult.state);

                // A direct cast: a null resultData gives null and only the table update is
                // skipped, while a result of another type throws InvalidCastException. That
                // exception is logged below, after the plugin and tab states have already been
                // updated.
                InstalledSoftwareDataTable data = (InstalledSoftwareDataTable)testResult.resultData;
                uiPointer.Invoke(new SccmPluginControl.UpdateTextHandler(uiPointer.UpdateControl), new object[] { uiPointer.getTxtInstalledSoftwareStatus(), testResult.message });
                uiPointer.Invoke(new SccmPluginControl.UpdateStateviewHandler(uiPointer.UpdateStateviewer), new object[] { uiPointer.getStvInstalledSoftwareStatus(), testResult.state });
                // With no data the grid keeps its previous rows, while text and state viewer still
                // show the new result.
                if (data != null)
                    uiPointer.Invoke(new SccmPluginControl.UpdateDataGridViewHandler(uiPointer.UpdateDataGridView), new object[] { uiPointer.getDgvInstalledSoftware(), data });
            }
            catch (InvalidOperationException e)
            {
                //ignore this if for some reasons a
                //context change occures in the dialog
            }
            catch (Exception e)
            {
                // ToString includes the exception type, message and stack trace, so the whole
                // trace is logged.
                logger.error(e.ToString());
            }
        }



        /// <summary>
        /// Sends results to the security patches tab, its status text, state viewer and grid, in
        /// the same order as the installed software handler.
        /// </summary>
        public void setWmiSCCMInstalledPatchesTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {

            SccmPluginControl uiPointer = (SccmPluginControl)control;
            try
            {
                updatePluginState(testResult.state);
                updateKonfigurationTabState("tabSecurityPatches", testResult.state);
                InstalledUpdatesDataTable data = (InstalledUpdatesDataTable)testResult.resultData;
                uiPointer.Invoke(new SccmPluginControl.UpdateTextHandler(uiPointer.UpdateControl), new object[] { uiPointer.getTxtSecurityPatchesStatus(), testResult.message });
                uiPointer.Invoke(new SccmPluginControl.UpdateStateviewHandler(uiPointer.UpdateStateviewer), new object[] { uiPointer.getStvSecurityPatchesStatus(), testResult.state });
                if (data != null)
                    uiPointer.Invoke(new SccmPluginControl.UpdateDataGridViewHandler(uiPointer.UpdateDataGridView), new object[] { uiPointer.getDgvSecurityPatches(), data });

            }
            catch (InvalidOperationException e)
            {
                //ignore this if for some reasons a
                //context change occures in the dialog
            }
            catch (Exception e)
            {
                logger.error(e.ToString());
            }
        }



        /// <summary>
        /// Sends results to the advertisements tab and its controls, with the same null-data and
        /// exception handling as the other table handlers.
        /// </summary>
        public void setWmiSCCMSoftwareAdvertisementsTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            SccmPluginControl uiPointer = (SccmPluginControl)control;
            try
            {
                updatePluginState(testResult.state);
                updateKonfigurationTabState("tabAdvertisements", testResult.state);
                SoftwareAdvertisementsDataTable data = (SoftwareAdvertisementsDataTable)testResult.resultData;
                uiPointer.Invoke(new SccmPluginControl.UpdateTextHandler(uiPointer.UpdateControl), new object[] { uiPointer.getTxtAdvertisementsStatus(), testResult.message });
                uiPointer.Invoke(new SccmPluginControl.UpdateStateviewHandler(uiPointer.UpdateStateviewer), new object[] { uiPointer.getStvAdvertisementsStatus(), testResult.state });
                if (data != null)
                    uiPointer.Invoke(new SccmPluginControl.UpdateDataGridViewHandler(uiPointer.UpdateDataGridView), new object[] { uiPointer.getDgvAdvertisements(), data });
            }
            catch (InvalidOperationException e)
            {
                //ignore this if for some reasons a
                //context change occures in the dialog
            }
            catch (Exception e)
            {
                logger.error(e.ToString());
            }
        }



        /// <summary>
        /// Sends results to the planned installations tab, the status controls and the grid;
        /// resultData must be a ScheduledInstallationsDataTable or null.
        /// </summary>
        public void setWmiSCCMSchedulesTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {

            SccmPluginControl uiPointer = (SccmPluginControl)control;

            try
            {
                updatePluginState(testResult.state);
                updateKonfigurationTabState("tabPlannedInstallations", testResult.state);
                ScheduledInstallationsDataTable data = (ScheduledInstallationsDataTable)testResult.resultData;
                uiPointer.Invoke(new SccmPluginControl.UpdateTextHandler(uiPointer.UpdateControl), new object[] { uiPointer.getTxtPlannedInstallationsStatus(), testResult.message });
                uiPointer.Invoke(new SccmPluginControl.UpdateStateviewHandler(uiPointer.UpdateStateviewer), new object[] { uiPointer.getStvPlannedInstallationsStatus(), testResult.state });
                if (data != null)
                    uiPointer.Invoke(new SccmPluginControl.UpdateDataGridViewHandler(uiPointer.UpdateDataGridView), new object[] { uiPointer.getDgvPlannedInstallations(), data });
            }
            catch (InvalidOperationException e)
            {
                //ignore this if for some reasons a
                //context change occures in the dialog
            }
            catch (Exception e)
            {
                logger.error(e.ToString());
            }
        }
    }
}
