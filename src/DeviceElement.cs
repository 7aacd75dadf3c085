/*
 * Draws one camera device as a layer on a FormMap and turns clicks on that layer into video and
 * playback requests. The constructor subscribes to the host's Paint and MouseClick events and
 * creates a DeviceManagement object. That object supplies the device's location and height,
 * receives panning, zoom and shutdown calls, and provides new view angles. Each paint draws a
 * translucent range disc of radius _MaxRadius, then the camera's visible ring segment worked out
 * from height, pan, tilt and zoom, then two square buttons above the disc. The button rectangles
 * are recomputed during that paint and read by the click handler, so hit tests follow the last
 * drawn layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Video;
using ForestFirePreventionGeography.MapElement;

namespace ForestFirePreventionGeography
{
    //
    // 叠加设备信息图层
    class DeviceElement
    {
        #region 委托事件
        public EventHandler OpenVideo;
        public EventHandler OpenRecord;
        public EventHandler OpenEvent;
        public EventHandler OpenInfo;
        public EventHandler<AngleEventArgs> GoAngle;
        #endregion

        #region 字段属性
        public string Area { get { return area; } }
        public string Device { get { return device; } }
        public Point Location { get { return location; } }
        public UInt32 High { get { return high; } }
        
        //
        // 可见角度范围
        public Int16 VideoHorizon { get { return videoHorizon; } set { videoHorizon = value; } }
        /// <summary>
        /// Tilt in degrees, negative meaning downward as DrawVideoRegion reads it; with the default
        /// -30 the near edge of the view lies at high / tan(30 + halfVertical).
        /// </summary>
        public Int16 VideoVertical { get { return videoVertical; } set { videoVertical = value; } }

        /// <summary>
        /// 录像图层
        /// </summary>
        public Int16 RecordHorizon { get { return recordHorizon; } set { recordHorizon = value; } }
        public Int16 RecordVertical { get { return recordVertical; } set { recordVertical = value; } }

        //
        // 镜头焦距
        public UInt16 Zoom { get { return zoom; } set { zoom = value; } }

        //
        // 设备状态信息
        public bool IsOpened { get { return isOpened; } set { isOpened = value; } }
        public bool IsRecording { get { return isRecording; } set { isRecording = value; } }
        public bool IsAnalyzing { get { return isAnalyzing; } set { isAnalyzing = value; } }
        public bool IsCruising { get { return isCruising; } set { isCruising = value; } }

        /// <summary>
        /// 添加报警区域
        /// </summary>
        /// <param name="point">报警角度</param>
        public void AddAlarm(Point point)
        {
            // Point compares by X and Y, so adding the same angle twice stores it only once.
            if (!AlarmAngle.Contains(point))
                AlarmAngle.Add(point);
        }

        /// <summary>
        /// 移除报警区域
        /// </summary>
        /// <param name="point">报警角度</param>
        public void RemoveAlarm(Point point)
        {
            // Because AddAlarm never stores duplicates, one Remove takes the point out of the list
            // entirely.
            if (AlarmAngle.Contains(point))
                AlarmAngle.Remove(point);
        }

        //
        // 设备信息
        private readonly int _MaxRadius = 100;
        /// <summary>
        /// _MaxRadius starts at 100, but the constructor replaces it with a value derived from the
        /// height; _MinRadius is the smallest radius the view rings may be drawn with.
        /// </summary>
        private readonly int _MinRadius = 10;
        
        private string area;
        private string device;
        private Point location;
        /// <summary>
        /// Default height; the constructor overwrites it with mangement.High.
        /// </summary>
        private UInt32 high = 500;
        private Int16 videoHorizon = 0;
        private Int16 videoVertical = -30;
        private Int16 recordHorizon = 0;
        private Int16 recordVertical = 330;
        /// <summary>
        /// Zoom narrows the view: the half-angle is atan(352 / (610 * zoom)), so zoom 1 gives about
        /// 30 degrees horizontally and zoom 3 about 10.9.
        /// </summary>
        private UInt16 zoom = 3;    // 3倍镜
        private bool isOpened = false;
        private bool isRecording = false;
        private bool isAnalyzing = false;
        private bool isCruising = false;

        //
        // 报警区域
        private List<Point> AlarmAngle = new List<Point>();
        #endregion

        #region 类方法

        /// <summary>
        /// 构造函数，从数据库中读取相应区域和设备的信息
        /// </summary>
        /// <param name="area">监控区域</param>
        /// <param name="device">监控设备</param>
        public DeviceElement(FormMap parent, string area, string device)
        {
            // Hooks the host's Paint and MouseClick events so this layer draws itself over the map
            // and hit-tests its own buttons.
            this.parent = parent;
            parent.Paint += new PaintEventHandler(parent_Paint);
            this.area = area;
            this.device = device;

            parent.MouseClick += new MouseEventHandler(MouseClick);

            // Location and height come from DeviceManagement, replacing the field defaults;
            // _MaxRadius is then three times the height in map units, e.g. high 600 with MapScale
            // 2 gives 900.
            mangement = new DeviceManagement(parent, area, device);
            location = mangement.Location;
            high = mangement.High;
            _MaxRadius = (int)(high * 3 / parent.MapScale);    // 3倍镜

        }


        /// <summary>
        /// 鼠标单击事件
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">鼠标参数</param>
        private void MouseClick(object sender, MouseEventArgs e)
        {
            // dt starts as the current time and is passed by ref so GetCalendarDevice can replace
            // it with a chosen time; when that call returns false the player is not opened.
            Point pt = e.Location;
            FormMain formMainParent = parent as FormMain;
            DateTime dt = DateTime.Now;

            // These rectangles come from InitBtnRect during the last paint, so hits follow the
            // current pan and zoom; before the first paint they are empty and Contains never
            // matches.
            if (rectOpenVideoBtn.Contains(pt))
            {
                mangement.OpenVideo();
            }
            if (rectOpenPlayerBtn.Contains(pt))
            {
                if (!formMainParent.GetCalendarDevice(area, device, ref dt))
                {
                    return;
                }
                mangement.OpenPlayer(dt);
            }
        }

        /// <summary>
        /// 响应宿主窗口的绘图事件
        /// </summary>
        /// <param name="sender">宿主窗口</param>
        /// <param name="e">Paint事件所带参数</param>
        void parent_Paint(object sender, PaintEventArgs e)
        {
            // Order of drawing: the translucent yellow range disc and its lime outline first, then
            // a 10-pixel centre dot, then the view segment, and the buttons last so they lie on
            // top.
            Graphics G = e.Graphics;
            G.SmoothingMode = SmoothingMode.AntiAlias;
            Point pt = this.parent.MapToClient(location);
            // The radius in client pixels is the map-unit radius times parent.Times, so the disc
            // grows and shrinks with map zoom.
            float r = _MaxRadius * this.parent.Times;
            RectangleF pr = new RectangleF(pt.X - r, pt.Y - r, r * 2, r * 2);
            using (Brush brush = new SolidBrush(Color.FromArgb(100, Color.Yellow)))
                G.FillEllipse(brush, pr);
            using (Pen pen = new Pen(Color.Lime, 2))
                G.DrawEllipse(pen, pr);
            Rectangle re = new Rectangle(pt.X - 5, pt.Y - 5, 10, 10);
            G.FillEllipse(Brushes.Lime, re);
            // high/MapScale puts the height in the same map units as _MaxRadius; DrawVideoRegion
            // applies Times itself.
            this.DrawVideoRegion(G, pt, high/parent.MapScale, this.videoHorizon, this.videoVertical, this.zoom, this.parent.Times,
                Color.FromArgb(100, Color.Blue), Color.FromArgb(200, Color.Red));
            InitBtnRect();
            DrawOpenVideoBtn(G);
            DrawOpenPlayBtn(G);
        }

        /// <summary>
        /// 画出摄像机的监视区域，即可见区域
        /// </summary>
        /// <param name="G">GDI绘图接口</param>
        /// <param name="point">鼠标当前位置</param>
        /// <param name="high">摄像机当前高度</param>
        /// <param name="horizon">摄像机当前镜头水平偏角</param>
        /// <param name="vertical">摄像机当前镜头垂直偏角</param>
        /// <param name="zoom">摄像机当前镜头焦距</param>
        /// <param name="times">地图当前比例</param>
        private void DrawVideoRegion(Graphics G, Point point, float high, Int16 horizon, Int16 vertical, UInt16 zoom, float times, Color colorDraw, Color colorFill)
        {
            if (high == 0 || zoom == 0 || times == 0)
                return;
            //
            // 计算水平视角、垂直视角
            float halfHorizon = (float)(Math.Atan2(352.0, 610.0 * zoom) * 180.0 / Math.PI);
            float halfVertical = (float)(Math.Atan2(288.0, 610.0 * zoom) * 180.0 / Math.PI);

            //
            // 水平角度的始、止点
            float XStart = horizon - halfHorizon;

            //
            // 水平角度的始、止点
            float XEnd = horizon + halfHorizon;

            //
            // 垂直角度的始、止点
            float YStart = vertical - halfVertical;

            //
            // 垂直角度的始、止点
            float YEnd = vertical + halfVertical;

            //
            // 根据设备高度转换水平半径、垂直半径
            float xNear = (float)(high / Math.Tan(-YStart * Math.PI / 180));
            // xNear is the ground distance to the lower view edge, high / tan(-YStart). With
            // horizon 0, vertical -30 and zoom 3, YStart ≈ -38.9 and YEnd ≈ -21.1; for high 100,
            // xNear ≈ 124, which is then clamped into [_MinRadius, _MaxRadius].
            if (xNear < _MinRadius)
                xNear = _MinRadius;
            xNear = Math.Min(_MaxRadius, Math.Max(_MinRadius, xNear));

            // tan(360 - YEnd) equals tan(-YEnd) because tan repeats every 180 degrees: tan(21.1°)
            // ≈ 0.385 gives xFar ≈ 260 for high 100. If the far edge falls inside the near one,
            // xFar is set to 2 * _MaxRadius, and it is then clamped into [_MinRadius, 2 *
            // _MaxRadius].
            float xFar = (float)(high / Math.Tan((360 - YEnd) * Math.PI / 180));
            if (xFar < xNear) xFar = _MaxRadius * 2;
            xFar = Math.Min(_MaxRadius * 2, Math.Max(_MinRadius, xFar));

            //
            // 近端矩形
            RectangleF recNear = new RectangleF(point.X - xNear * times, point.Y - xNear * times, xNear * 2 * times, xNear * 2 * times);
            // Both rings are drawn as full circles around the device, scaled by times like the
            // range disc.
            Pen pen = new Pen(colorDraw, 2);
            G.DrawEllipse(pen, recNear);

            // GDI+ arc angles run clockwise from the +X axis on screen, so the path follows the
            // near arc from XStart to XEnd and the far arc back from XEnd; GraphicsPath joins the
            // two arcs with a straight segment and CloseAllFigures closes the ring segment. With
            // horizon 0 it is centred on the +X axis.
            GraphicsPath region = new GraphicsPath();
            region.AddArc(recNear, XStart, halfHorizon * 2);

            RectangleF recFar = new RectangleF(point.X - xFar * times, point.Y - xFar * times, xFar * 2 * times, xFar * 2 * times);
            G.DrawEllipse(pen, recFar);

            region.AddArc(recFar, XEnd, -halfHorizon * 2);
            region.CloseAllFigures();

            using (Brush brush = new SolidBrush(colorFill))
                G.FillPath(brush, region);
            pen.Dispose();
            region.Dispose();
        }

        /// <summary>
        /// 初始化按钮边界
        /// </summary>
        private void InitBtnRect()
        {
            // Rebuilds the same circle as parent_Paint and places two squares of side r/2 just
            // above its bounding box, one at the left edge and one at the right. Example: r = 100
            // gives 50-pixel squares at (pt.X-100, pt.Y-150) and (pt.X+50, pt.Y-150).
            Point pt = this.parent.MapToClient(location);
            float r = _MaxRadius * this.parent.Times;
            RectangleF pr = new RectangleF(pt.X - r, pt.Y - r, r * 2, r * 2);
            int w = (int)r / 2;
            rectOpenVideoBtn = new Rectangle((int)(pr.X), (int)(pr.Y) - w, w, w);
            rectOpenPlayerBtn = new Rectangle((int)(pr.X+pr.Width) - w, (int)(pr.Y) - w, w, w);
        }
        /// <summary>
        /// 绘制“Video”按钮
        /// </summary>
        /// <param name="g">GDI接口</param>
        private void DrawOpenVideoBtn(Graphics g)
        {
            g.FillRectangle(Brushes.Blue, rectOpenVideoBtn);
        }
        /// <summary>
        /// 绘制“Palyer”按钮
        /// </summary>
        /// <param name="g">GDI接口</param>
        private void DrawOpenPlayBtn(Graphics g)
        {
            g.FillRectangle(Brushes.Blue, rectOpenPlayerBtn);
        }

        /// <summary>
        /// 移动图层
        /// </summary>
        /// <param name="offX">水平偏移量</param>
        /// <param name="offY">垂直偏移量</param>
        public void ModifyDevicePosition(int offX, int offY)
        {
            // Panning is only passed on; this layer reads parent.MapToClient and Times at each
            // paint rather than storing offsets.
            mangement.ModifyDevicePosition(offX, offY);
        }

        /// <summary>
        /// 地图缩放图层
        /// </summary>
        /// <param name="times">地图缩放比</param>
        /// <param name="offX">水平偏移量</param>
        /// <param name="offY">垂直偏移量</param>
        public void OnMapTimes(float times, int offX, int offY)
        {
            mangement.OnMapTimes( times,  offX,  offY);
        }

        /// <summary>
        /// 退出程序时调用
        /// </summary>
        public void ExitDevice()
        {
            mangement.ExitDevice();
        }

        /// <summary>
        /// 修改监控图层的角度
        /// </summary>
        public void ModifyAngel()
        {
            // The new angles appear only at the host's next paint, which this method does not
            // request.
            VideoHorizon = mangement.nUDHorizon;
            VideoVertical = mangement.nUDVertical;
        }
        #endregion
        #region
        #region 设备管理
        private FormMap parent;
        /// <summary>
        /// Created in the constructor; location, height, panning, zoom, shutdown, new angles and
        /// both buttons all go through it.
        /// </summary>
        private DeviceManagement mangement;
        /// <summary>
        /// Button hit areas in client coordinates, rewritten by InitBtnRect on each paint.
        /// </summary>
        private Rectangle rectOpenVideoBtn;
        private Rectangle rectOpenPlayerBtn;
        #endregion
        #endregion
    }   // End of Class
}   // End of Namespace
