// The example host: does the host program's part, with the stand-in types of stubs/, so that the
// plug-in runs in a real window on test results read from a file.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CatChecker.DataContainer;
using CatChecker.Library.CatCheckerDataSet;
using CatChecker.Library.StateViewer;
using CatChecker.PluginSccm;
using CatChecker.TestLibrary;
using CatChecker.UserInterface.Main;

/// <summary>
/// Loads the results file named by the first argument, builds the dialog from the hex test ids of
/// its result elements, starts the plug-in with that dialog as its callback and form, and builds
/// the plug-in's UI. A Check button and the dialog's Shown event share one handler that resets the
/// plug-in UI, reloads the file and passes each result's state, message and data to the dialog. The
/// handler then writes the plug-in's name and state into the title.
/// </summary>
static class Program
{
    [STAThread]
    static void Main(String[] args)
    {
        String file = args[0];
        mainDialog dialog = new mainDialog(XDocument.Load(file).Root.Elements("result").Select(r => testId(r)).ToArray());
        Form frm = dialog;
        LoginItem login = new LoginItem();
        Plugin plugin = new Plugin();
        plugin.Start(dialog, ref frm, ref login);
        plugin.initUI();

        Button check = new Button();
        check.Text = "Check";
        check.Dock = DockStyle.Top;
        EventHandler run = delegate
        {
            plugin.resetUI();
            // The file is read again on each run, so edits made between clicks show up.
            foreach (XElement result in XDocument.Load(file).Root.Elements("result"))
                dialog.setTestResult(testId(result), new TestResult(
                    (state)Enum.Parse(typeof(state), (String)result.Attribute("state")),
                    (String)result.Attribute("message"), resultData(result)));
            dialog.Text = plugin.name + ": " + plugin.state;
        };
        check.Click += run;
        dialog.Controls.Add(check);
        // Running on Shown fills in results without a first click.
        dialog.Shown += run;
        Application.Run(dialog);
    }

    static int testId(XElement result)
    {
        // Parsed as base 16, so "1b" gives 27.
        return Convert.ToInt32((String)result.Attribute("test"), 16);
    }

    /// <summary>A Hashtable for test 0x04, else the test's typed table of the rows, or null without rows.</summary>
    static object resultData(XElement result)
    {
        int id = testId(result);
        if (id == 0x04)
            return new Hashtable();
        if (!result.Elements("row").Any())
            return null;
        // Any id other than 0x1a to 0x1c that has rows gets the scheduled-installations table.
        DataTable table = id == 0x1a ? new InstalledSoftwareDataTable()
            : id == 0x1b ? new InstalledUpdatesDataTable()
            : id == 0x1c ? (DataTable)new SoftwareAdvertisementsDataTable()
            : new ScheduledInstallationsDataTable();
        foreach (XElement row in result.Elements("row"))
        {
            DataRow dataRow = table.NewRow();
            foreach (XAttribute attribute in row.Attributes())
                dataRow[attribute.Name.LocalName] = attribute.Value;
            table.Rows.Add(dataRow);
        }
        return table;
    }
}
