using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ForestFirePreventionGeography.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ForestFirePreventionGeography.Tests
{
    /// <summary>
    /// Each test gets its own copy of the shipped data file, with two recordings of
    /// 计算机学院/楼顶大镜头1 made today (00:00:00 for 2 s, 00:00:10 for 60 s), and a shown main window.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected const string Area = "计算机学院";
        protected const string Device = "楼顶大镜头1";
        protected static readonly Point DevicePoint = new Point(700, 500);   // 楼顶大镜头1 in Data.xml

        protected readonly FormMain Form;
        protected readonly string DataFile = Path.GetTempFileName();
        private readonly string oldDataFile = Settings.Default.DataFile;

        protected FormTest()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data.xml"));
            ds.Tables["Record"].Rows.Add(Area, Device, DateTime.Today.ToString("s"), "2");
            ds.Tables["Record"].Rows.Add(Area, Device, DateTime.Today.AddSeconds(10).ToString("s"), "60");
            ds.WriteXml(DataFile);
            Settings.Default.DataFile = DataFile;
            Form = new FormMain();
            Form.Show();
            Pump(300);
        }

        public void Dispose()
        {
            Pump(300);
            Form.Close();
            Form.Dispose();
            Settings.Default.DataFile = oldDataFile;
            File.Delete(DataFile);
        }

        protected static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected static bool PumpUntil(Func<bool> done, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>
        /// Raises a mouse event on a control as Windows Forms does, through its protected On... method.
        /// </summary>
        protected static void Mouse(System.Windows.Forms.Control c, string name, int x, int y, int delta = 0)
        {
            MethodInfo on = c.GetType().GetMethod("On" + name, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { typeof(MouseEventArgs) }, null);
            on.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, delta) });
        }

        protected static void Click(System.Windows.Forms.Control c, int x, int y)
        {
            Mouse(c, "MouseDown", x, y);
            Mouse(c, "MouseUp", x, y);
            Mouse(c, "MouseClick", x, y);
            Pump(50);
        }

        protected T Child<T>()
        {
            return Form.Controls.OfType<T>().First();
        }

        protected VideoControl Video(string device)
        {
            return Form.Controls.OfType<VideoControl>().First(v => v.DeviceName == device);
        }

        /// <summary>
        /// Clicks a device's left (video) or right (player) blue button on the map, on its circle of radius high * 3 / MapScale.
        /// </summary>
        protected void ClickDeviceButton(Point mapPoint, bool right, int high = 500)
        {
            Pump(100);
            Point pt = Form.MapToClient(mapPoint);
            int r = (int)(high * 3 / Form.MapScale * Form.Times);
            Click(Form, right ? pt.X + r - r / 4 : pt.X - r + r / 4, pt.Y - r - r / 4);
        }

        /// <summary>
        /// Shows a device in the calendar, clicks today and the index-th time of its record list.
        /// </summary>
        protected void PickTodaysRecord(string device, int index)
        {
            Form.SetCalendarDevice(Area, device);
            MonthlyCalendar calendar = Child<MonthlyCalendar>();
            DateTime today = DateTime.Today;
            int cell = 7 + (int)today.AddDays(1 - today.Day).DayOfWeek + today.Day - 1;
            Click(calendar, cell % 7 * 30 + 90 + 15, cell / 7 * 20 + 20 + 10);
            Click(calendar, 50, 20 + index * 20 + 10);
        }

        protected DataRow[] Records()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(DataFile);
            return ds.Tables["Record"].Rows.Cast<DataRow>().ToArray();
        }
    }
}
