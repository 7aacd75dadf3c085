/*
 * Builds the main map window with one DeviceElement for each area and device reported by the
 * player base, and lays a device list, a hawk-eye minimap, a recording calendar and a time axis
 * over the map. Map pans and zooms arrive through OnMapChanged and are passed to every device, and
 * then the minimap's view rectangle is refreshed. Mouse input goes to the time axis first and
 * reaches the map only when the axis does not take it. A timer refreshes device angles, and
 * closing the form shuts each device down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ForestFirePreventionGeography.Control;
using ForestFirePreventionGeography.MapElement;

namespace ForestFirePreventionGeography
{
    //
    // 主窗口：地图上叠加设备，设备列表、日历、鹰眼和时间轴
    public class FormMain : FormMap
    {
        /// <summary>
        /// Height in pixels of the time axis strip along the bottom edge; the calendar is placed
        /// directly above it.
        /// </summary>
        const int AsixHeight = 20;

        private List<DeviceElement> devices = new List<DeviceElement>();
        private DeviceList deviceList = new DeviceList();
        private MonthlyCalendar calendar = new MonthlyCalendar();
        private HawEyeControl hawEye = new HawEyeControl();
        private TimeAsix timeAsix;
        private Timer timerAngle = new Timer();

        //
        // 日历显示的设备，开始时为日历的默认设备
        private string calendarArea = "计算机学院";
        private string calendarDevice = "楼顶大镜头1";

        public FormMain()
        {
            Text = "森林防火地理信息系统";
            // Maps area to device to map location and is handed to the minimap; Add throws if an
            // area repeats, or if a device repeats within one area.
            Dictionary<string, Dictionary<string, Point>> devicesPt = new Dictionary<string, Dictionary<string, Point>>();
            foreach (KeyValuePair<string, List<string>> pair in Player.PlayerBase.GetAreaDeviceList())
            {
                devicesPt.Add(pair.Key, new Dictionary<string, Point>());
                foreach (string device in pair.Value)
                {
                    DeviceElement de = new DeviceElement(this, pair.Key, device);
                    devices.Add(de);
                    devicesPt[pair.Key].Add(device, de.Location);
                }
            }
            // The axis is created before ClientSize is set so that the resulting OnResize, which
            // skips a null axis, can lay it out. With 1200x800 it sits at (0, 780), 1200 wide and
            // 20 high.
            timeAsix = new TimeAsix(this);
            ClientSize = new Size(1200, 800);

            deviceList.InitDevice(this);
            deviceList.Bounds = new Rectangle(0, 0, 130, 300);
            hawEye.Bounds = new Rectangle(ClientSize.Width - 200, 0, 200, 150);
            hawEye.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // new Bitmap copies the loaded image, so the using block can dispose the file image
            // right afterwards.
            using (Image miniMap = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "minimap", "MiniMap.jpg")))
                hawEye.InitHawEye(this, new Bitmap(miniMap), devicesPt, MapSize);
            // With the 1200x800 client this is (900, 599), because 800 - 20 - 181 leaves the
            // calendar resting on the time axis; the anchor keeps it in that corner on resize.
            calendar.Bounds = new Rectangle(ClientSize.Width - 300, ClientSize.Height - AsixHeight - 181, 300, 181);
            calendar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.AddRange(new System.Windows.Forms.Control[] { deviceList, hawEye, calendar });

            // This is a Windows Forms timer, so each 300 ms tick runs on the UI thread.
            timerAngle.Interval = 300;
            timerAngle.Tick += new EventHandler(timerAngle_Tick);
            timerAngle.Start();
        }

        /// <summary>
        /// 把设备移到地图中央
        /// </summary>
        public void FocusNodeAtCenter(string area, string device)
        {
            // Find returns the first match or null, so an unknown device leaves the view
            // unchanged.
            DeviceElement de = devices.Find(d => d.Area == area && d.Device == device);
            if (de != null)
                CenterMap(de.Location);
        }

        /// <summary>
        /// 日历显示该设备的录像
        /// </summary>
        public void SetCalendarDevice(string area, string device)
        {
            calendarArea = area;
            calendarDevice = device;
            calendar.SetDeviceInfo(area, device);
        }

        /// <summary>
        /// 日历显示该设备且选了录像时间时，取得该时间
        /// </summary>
        public bool GetCalendarDevice(string area, string device, ref DateTime dt)
        {
            // The && short-circuits: the calendar is asked for a date only when this device is the
            // one it shows; otherwise false is returned and dt is not written.
            return area == calendarArea && device == calendarDevice && calendar.GetSelectedDate(ref dt);
        }

        protected override void OnMapChanged(int offX, int offY, bool zoom)
        {
            foreach (DeviceElement de in devices)
            {
                // A zoom rescales each device with the new Times, while a pan only shifts it by
                // the origin delta.
                if (zoom)
                    de.OnMapTimes(Times, offX, offY);
                else
                    de.ModifyDevicePosition(offX, offY);
            }
            UpdateHawEye();
        }

        private void UpdateHawEye()
        {
            hawEye.SetVisualInfo(new Rectangle(Point.Empty, MapSize), VisibleRect);
        }

        private void timerAngle_Tick(object sender, EventArgs e)
        {
            foreach (DeviceElement de in devices)
                de.ModifyAngel();
            Invalidate();
        }

        #region 时间轴
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (timeAsix != null && ClientSize.Width >= 100)
                timeAsix.InitData(new Point(0, ClientSize.Height - AsixHeight), ClientSize.Width, AsixHeight, 5, 1);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            UpdateHawEye();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after the base paint so the axis sits on top of the map.
            timeAsix.PaintAll(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            timeAsix.OnMouseDown(e.Location);
            // If the press landed on the axis cursor or on the axis itself, the base handler is
            // skipped and no map drag starts.
            if (!timeAsix.bCheckCursor && !timeAsix.bCheckAsix)
                base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            timeAsix.OnMouseMove(e.Location);
            base.OnMouseMove(e);
            // Drags do not call OnMapChanged, so the minimap is updated here whenever this move
            // shifted the map.
            if (!OffPoint.IsEmpty)
                UpdateHawEye();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            timeAsix.OnMouseUp();
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // A wheel turn over the axis strip scrolls the axis instead of zooming the map.
            if (new Rectangle(timeAsix.Location, new Size(timeAsix.Width, timeAsix.Height)).Contains(e.Location))
                timeAsix.MouseWheelTick(e.Delta, e.Location);
            else
                base.OnMouseWheel(e);
        }
        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (DeviceElement de in devices)
                de.ExitDevice();
            base.OnFormClosing(e);
        }
    }
}
