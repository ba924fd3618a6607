// Stand-in for the host program's libraries, which can't be had here: only the members that the
// SCCM plug-in and the example host call.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CatChecker.Library.StateViewer
{
    public enum state { notVisited, inactive, ok, warning, error }

    /// <summary>Shows a state as its name on a coloured background.</summary>
    public class StateViewer : Label
    {
        private state m_state;

        public StateViewer()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            this.state = state.notVisited;
        }

        public state state
        {
            get { return m_state; }
            set
            {
                m_state = value;
                Text = value.ToString();
                BackColor = new Color[] { Color.LightGray, Color.DarkGray, Color.LimeGreen, Color.Gold, Color.Tomato }[(int)value];
            }
        }
    }
}

namespace CatChecker.Library.Log
{
    public interface ILogger
    {
        void error(String message);
    }

    public class LoggerFactory
    {
        public static ILogger getInstance(Type type)
        {
            return new ConsoleLogger(type);
        }

        private class ConsoleLogger : ILogger
        {
            private Type m_type;

            public ConsoleLogger(Type type)
            {
                m_type = type;
            }

            public void error(String message)
            {
                Console.Error.WriteLine(m_type.Name + " ERROR " + message);
            }
        }
    }
}

namespace CatChecker.Library
{
    public class XMLConfParser
    {
        public XMLConfParser(String name, bool create)
        {
        }
    }
}

namespace CatChecker.Library.CatCheckerDataSet
{
    public class InstalledSoftwareDataTable : DataTable
    {
        public InstalledSoftwareDataTable()
        {
            Columns.Add("ProductName"); Columns.Add("ProductVersion"); Columns.Add("Publisher");
        }
    }

    public class InstalledUpdatesDataTable : DataTable
    {
        public InstalledUpdatesDataTable()
        {
            Columns.Add("HotFixID"); Columns.Add("Description"); Columns.Add("InstalledOn");
        }
    }

    public class SoftwareAdvertisementsDataTable : DataTable
    {
        public SoftwareAdvertisementsDataTable()
        {
            Columns.Add("AdvertisementID"); Columns.Add("PackageName"); Columns.Add("ProgramName");
        }
    }

    public class ScheduledInstallationsDataTable : DataTable
    {
        public ScheduledInstallationsDataTable()
        {
            Columns.Add("ProgramName"); Columns.Add("StartTime");
        }
    }
}

namespace CatChecker.DataContainer
{
    public class LoginItem
    {
    }
}
