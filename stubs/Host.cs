// Stand-in for the host program's test library and main dialog, which can't be had here: the
// real host runs WMI tests on a client; this one takes their results from its caller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CatChecker.Library.StateViewer;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;

namespace CatChecker.TestLibrary
{
    public class TestTierConfigurationEntry
    {
        public TestTierConfigurationEntry(int testId)
        {
            this.testId = testId;
        }

        public int testId { get; private set; }
    }

    public class TestResult
    {
        public TestResult(state state, String message, object resultData)
        {
            this.state = state;
            this.message = message;
            this.resultData = resultData;
        }

        public state state { get; private set; }
        public String message { get; private set; }
        public object resultData { get; private set; }
    }

    public class TestResultListener
    {
        public delegate void testResultAvailableEventHandler(TestTierConfigurationEntry testConf, TestResult testResult);

        public event testResultAvailableEventHandler testResultAvailable;

        public TestTierConfigurationEntry testConfiguration { get; set; }

        public void fireTestResultAvailable(TestResult testResult)
        {
            if (testResultAvailable != null)
                testResultAvailable(testConfiguration, testResult);
        }
    }
}

namespace CatChecker.UserInterface.Main
{
    /// <summary>The main dialog: one tab a plug-in, configured with the ids of its tests.</summary>
    public class mainDialog : Form, ICallback
    {
        private TabControl m_tabControl = new TabControl();
        private List<TestTierConfigurationEntry> m_testConfigurations = new List<TestTierConfigurationEntry>();
        private List<TestResultListener> m_listeners = new List<TestResultListener>();

        public mainDialog(params int[] testIds)
        {
            foreach (int testId in testIds)
                m_testConfigurations.Add(new TestTierConfigurationEntry(testId));
            m_tabControl.Dock = DockStyle.Fill;
            Controls.Add(m_tabControl);
            Size = new Size(900, 600);
        }

        public void addTabPage(ref UserControl control, String name, String description)
        {
            TabPage page = new TabPage(name);
            page.Name = name;
            page.ToolTipText = description;
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            m_tabControl.TabPages.Add(page);
        }

        public TestTierConfigurationEntry getTestConfigurationByIdForPlugin(int testId)
        {
            return m_testConfigurations.Find(entry => entry.testId == testId);
        }

        public void registerTestResultListenerFromPlugin(TestResultListener listener)
        {
            m_listeners.Add(listener);
        }

        /// <summary>Hands a test's result to the listeners registered for it.</summary>
        public void setTestResult(int testId, TestResult testResult)
        {
            foreach (TestResultListener listener in m_listeners)
                if (listener.testConfiguration.testId == testId)
                    listener.fireTestResultAvailable(testResult);
        }
    }
}
