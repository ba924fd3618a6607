using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatChecker.DataContainer;
using CatChecker.Library.CatCheckerDataSet;
using CatChecker.Library.StateViewer;
using CatChecker.PluginSccm;
using CatChecker.TestLibrary;
using CatChecker.UserInterface.Main;
using Xunit;

public class PluginTests : IDisposable
{
    private mainDialog m_dialog;
    private Plugin m_plugin = new Plugin();

    /// <summary>Joins the plug-in as the host does; all five tests are configured unless given.</summary>
    private SccmPluginControl start(bool show, params int[] testIds)
    {
        // With no ids given, all five are configured; the tests pair 0x04 with the top status row
        // and 0x1a to 0x1d with the four sub-tabs, as the theory below lists them.
        m_dialog = new mainDialog(testIds.Length > 0 ? testIds : new int[] { 0x04, 0x1a, 0x1b, 0x1c, 0x1d });
        // A ref argument must be a variable of exactly the parameter's type, so the dialog goes in
        // through a Form local.
        Form frm = m_dialog;
        LoginItem login = new LoginItem();
        m_plugin.Start(m_dialog, ref frm, ref login);
        m_plugin.initUI();
        if (show)
            m_dialog.Show();
        return (SccmPluginControl)m_plugin.control;
    }

    private void hand(int testId, state state, String message, object data)
    {
        m_dialog.setTestResult(testId, new TestResult(state, message, data));
    }

    private static object get(SccmPluginControl control, String getter)
    {
        // GetMethod gives null for a name no public method has, so a misspelt part ends in
        // NullReferenceException.
        return typeof(SccmPluginControl).GetMethod(getter).Invoke(control, null);
    }

    public void Dispose()
    {
        m_dialog.Dispose();
    }

    [Fact]
    public void loadAddsTabAndListensToConfiguredTestsOnly()
    {
        SccmPluginControl control = start(true, 0x1a);
        TabPage page = m_dialog.Controls.OfType<TabControl>().Single().TabPages["Sccm"];
        Assert.Equal("SCCM", page.ToolTipText);
        Assert.Same(control, page.Controls[0]);

        // 0x04 is not configured here, so this result must leave the top text empty, and the state
        // comes from the 0x1a result alone.
        hand(0x04, state.error, "not configured", new Hashtable());
        hand(0x1a, state.ok, "configured", new InstalledSoftwareDataTable());
        Assert.Equal("", control.getTxtStatus().Text);
        Assert.Equal("configured", control.getTxtInstalledSoftwareStatus().Text);
        Assert.Equal(state.ok, m_plugin.state);
    }

    [Fact]
    public void wmiAvailabilityShowsMessageAndState()
    {
        SccmPluginControl control = start(true);
        hand(0x04, state.warning, "WMI answers slowly", new Hashtable());
        Assert.Equal("WMI answers slowly", control.getTxtStatus().Text);
        Assert.Equal(state.warning, control.getStvStatus().state);
    }

    [Theory]
    [InlineData(0x1a, "InstalledSoftware", typeof(InstalledSoftwareDataTable))]
    [InlineData(0x1b, "SecurityPatches", typeof(InstalledUpdatesDataTable))]
    [InlineData(0x1c, "Advertisements", typeof(SoftwareAdvertisementsDataTable))]
    [InlineData(0x1d, "PlannedInstallations", typeof(ScheduledInstallationsDataTable))]
    public void tableResultShowsOnItsSubTab(int testId, String part, Type tableType)
    {
        SccmPluginControl control = start(true);
        DataTable table = (DataTable)Activator.CreateInstance(tableType);
        // Two values fit every table: missing trailing columns keep their defaults, and the
        // smallest table has just two columns.
        table.Rows.Add("a", "b");
        hand(testId, state.warning, "one finding", table);

        Assert.Equal((int)state.warning, ((TabPage)control.Controls.Find("tab" + part, true)[0]).ImageIndex);
        Assert.Equal("one finding", ((TextBox)get(control, "getTxt" + part + "Status")).Text);
        Assert.Equal(state.warning, ((StateViewer)get(control, "getStv" + part + "Status")).state);
        DataGridView grid = (DataGridView)get(control, "getDgv" + part);
        Assert.Same(table, grid.DataSource);
        Assert.Equal("a", grid.Rows[0].Cells[0].Value);
    }

    [Theory]
    [InlineData(state.warning, new state[] { state.ok, state.warning })]
    [InlineData(state.warning, new state[] { state.warning, state.ok })]
    [InlineData(state.ok, new state[] { state.inactive, state.ok })]
    [InlineData(state.error, new state[] { state.warning, state.error, state.ok })]
    public void overallStateMergesResults(state expected, state[] results)
    {
        start(true);
        String announced = null;
        // Keeps only the last announcement, which must name the plug-in and carry the final state.
        m_plugin.StateChanged += (name, state) => announced = name + ": " + state;
        foreach (state result in results)
            hand(0x04, result, "", new Hashtable());
        Assert.Equal(expected, m_plugin.state);
        Assert.Equal("Sccm: " + expected, announced);
    }

    [Fact]
    public void resetEmptiesTheTab()
    {
        SccmPluginControl control = start(true);
        hand(0x04, state.error, "down", new Hashtable());
        hand(0x1b, state.error, "missing", new InstalledUpdatesDataTable());
        m_plugin.resetUI();

        Assert.Equal("", control.getTxtStatus().Text);
        Assert.Equal("", control.getTxtSecurityPatchesStatus().Text);
        Assert.Equal(state.notVisited, control.getStvSecurityPatchesStatus().state);
        Assert.Null(control.getDgvSecurityPatches().DataSource);
        Assert.Equal(state.notVisited, m_plugin.state);
    }

    [Fact]
    public void nullDataLeavesTheGridAsItWas()
    {
        SccmPluginControl control = start(true);
        ScheduledInstallationsDataTable table = new ScheduledInstallationsDataTable();
        hand(0x1d, state.ok, "first", table);
        // A null table is expected to change the message only and leave the earlier table bound.
        hand(0x1d, state.warning, "second", null);
        Assert.Equal("second", control.getTxtPlannedInstallationsStatus().Text);
        Assert.Same(table, control.getDgvPlannedInstallations().DataSource);
    }

    [Fact]
    public void wrongDataTypeSetsTabStateAndIsLogged()
    {
        SccmPluginControl control = start(true);
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        // The logger writes to Console.Error, so redirecting it captures the log; finally restores
        // the real stream even if hand throws.
        Console.SetError(log);
        try
        {
            hand(0x1c, state.error, "odd", new Hashtable());
        }
        finally
        {
            Console.SetError(stderr);
        }
        // Expected outcome of a wrong table type: the header still shows error, the text stays
        // unset, and the InvalidCastException is logged rather than thrown.
        Assert.Equal((int)state.error, ((TabPage)control.Controls.Find("tabAdvertisements", true)[0]).ImageIndex);
        Assert.Equal("", control.getTxtAdvertisementsStatus().Text);
        Assert.Contains("InvalidCastException", log.ToString());
    }

    [Fact]
    public void resultBeforeWindowHandleStillUpdatesState()
    {
        // The dialog is not shown, so it has no window handle yet; results must still reach the
        // plug-in's state.
        start(false);
        hand(0x04, state.ok, "up", new Hashtable());
        hand(0x1a, state.warning, "early", new InstalledSoftwareDataTable());
        Assert.Equal(state.warning, m_plugin.state);
    }

    [Fact]
    public void availabilityDataOfWrongTypeThrows()
    {
        start(true);
        // Unlike a sub-tab's wrong table, wrong data for 0x04 is expected to reach the caller.
        Assert.Throws<InvalidCastException>(() => hand(0x04, state.ok, "", "not a Hashtable"));
    }
}
