/*
 * Draws a minimap with a red frame over the part of the main map in view and green dots for
 * devices, and lets the user drag or click the frame to pan the main map. InitHawEye must run
 * first: it stores the owning FormMap, takes over the bitmap and scales device positions into
 * control pixels. User moves go through UpdateMap, which passes the frame centre as fractions of
 * the control size to FormMap.MoveMapForHawEye. In the other direction, SetVisualInfo sizes and
 * places the frame from the main map's visible rectangle, except while a drag is held.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ForestFirePreventionGeography.Control
{
    public class HawEyeControl : UserControl
    {
        const string MiniMapFile = "minimap\\MiniMap.jpg";
        private Bitmap miniMap;
        private FormMap parent_frm;
        private Rectangle rectHawVisual;//鹰眼框大小
        private Size mapSize;
        /// <summary>
        /// Device positions keyed by area, then by device name, already scaled to control pixels by
        /// InitHawEye, so OnPaint draws them without conversion.
        /// </summary>
        private Dictionary<string, Dictionary<string, Point>> mapPtDevices
            = new Dictionary<string, Dictionary<string, Point>>();

        /// <summary>
        /// Set only when a press starts inside the frame and cleared on mouse up; both dragging and
        /// SetVisualInfo check it.
        /// </summary>
        private bool isMouseDown = false;
        private bool isDragged = false;//本次按下后拖动过鹰眼框
        /// <summary>
        /// Updated on every move, so drag offsets are measured from the previous mouse position
        /// rather than from the original press.
        /// </summary>
        private Point ptDown = new Point();//记录鼠标按下的位置
        private IContainer components = null;

        public HawEyeControl()
        {
            InitializeComponent();
            // Double buffering with all painting done in OnPaint keeps the bitmap, frame and dots
            // from flickering while the frame is dragged.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Placeholders until InitHawEye supplies the real bitmap and OnLoad or SetVisualInfo
            // sizes the frame; this blank bitmap is disposed once InitHawEye passes a different
            // one.
            miniMap = new Bitmap(200, 200);
            rectHawVisual = new Rectangle(0, 0, 200, 200);
            mapSize = new Size(200, 200);
            mapPtDevices = new Dictionary<string, Dictionary<string, Point>>();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The frame starts as the whole control inset by a 2-pixel margin, and stays that way
            // until SetVisualInfo reports a view.
            rectHawVisual = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The bitmap is drawn at its own size from the top-left corner and is not scaled to
            // the control.
            g.DrawImage(miniMap, 0, 0);//画鹰眼图片 
            g.DrawRectangle(Pens.Red, rectHawVisual);//画鹰眼框

            foreach (KeyValuePair<string, Dictionary<string, Point>> areaDevices in mapPtDevices)
            {
                foreach (KeyValuePair<string, Point> nameDevice in areaDevices.Value)
                {
                    // Each device is a 5x5 dot whose top-left corner, not its centre, sits at the
                    // scaled position.
                    g.FillEllipse(Brushes.Green, new Rectangle(nameDevice.Value, new Size(5, 5)));
                }
            }
        }

        //按下
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ptDown = e.Location;
            isDragged = false;
            // A press outside the frame does not start a drag, but it can still recentre the frame
            // through OnMouseClick.
            if (rectHawVisual.Contains(ptDown))
            {
                isMouseDown = true;
            }
        }

        //移动
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int offX = 0;
            int offY = 0;
            Point ptMove = e.Location;
            if (isMouseDown)
            {
                // Offset since the last move event; for example, moving from (40,30) to (43,28)
                // gives (3,-2).
                offX = ptMove.X - ptDown.X;
                offY = ptMove.Y - ptDown.Y;

                // Each axis is clamped separately so the frame stays inside the control, with X
                // kept between 1 and Width - 2 - frame width. With Width 200 and a 50-wide frame,
                // a move that would reach X 160 stops at 148.
                if (rectHawVisual.X + offX <= 1)//超过左侧限制
                    rectHawVisual.X = 1;
                else if (rectHawVisual.X + rectHawVisual.Width + offX > this.Width - 2)//超过右侧限制
                    rectHawVisual.X = this.Width - 2 - rectHawVisual.Width;
                else
                    rectHawVisual.X += offX;
                //超过上下部限制
                if (rectHawVisual.Y + offY <= 1)//超过顶部
                    rectHawVisual.Y = 1;
                else if (rectHawVisual.Y + rectHawVisual.Height + offY > this.Height - 2)//超过下部
                    rectHawVisual.Y = this.Height - 2 - rectHawVisual.Height;
                else
                    rectHawVisual.Y += offY;
                // Marks this press as a drag, so the click raised after mouse up does not also
                // recentre the frame.
                isDragged = true;

                UpdateMap();//更新主地图
            }
            // Keeps the reference point current, so the next move event's offset is measured from
            // here.
            ptDown = ptMove;
        }

        //抬起
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            isMouseDown = false;
        }

        //鼠标点击
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (isDragged)//拖动后松开不再按点击移动
                return;
            Point ptClick = e.Location;
            // The click point becomes the frame centre, clamped so the frame keeps a 2-pixel
            // margin. With Width 200 and a 60-wide frame, a click at X 190 is moved to 168, which
            // gives frame X 138 and a right edge at 198.
            int halfWidth = rectHawVisual.Width / 2;//鹰眼框宽度一半
            int halfHeight = rectHawVisual.Height / 2;//鹰眼框高度一半
            if (ptClick.X + halfWidth >= this.Width - 2)//超过右侧限制
                ptClick.X = this.Width - halfWidth - 2;
            else if (ptClick.X - halfWidth <= 2)//超过左侧限制
                ptClick.X = 2 + halfWidth;
            if (ptClick.Y + halfHeight >= this.Height - 2)//超过下部限制
                ptClick.Y = this.Height - halfHeight - 2;
            else if (ptClick.Y - halfHeight <= 2)//超过顶部限制
                ptClick.Y = 2 + halfHeight;
            rectHawVisual.X = ptClick.X - halfWidth;
            rectHawVisual.Y = ptClick.Y - halfHeight;

            UpdateMap();//更新主地图
        }

        private void UpdateMap()
        {
            this.Invalidate();

            // Each ratio is the frame centre over the control size; frame X 50 and width 40 in a
            // 200-wide control give (50 + 20) / 200 = 0.35.
            float ratioX = (rectHawVisual.X + rectHawVisual.Width / 2.0f) / this.Width;
            float ratioY = (rectHawVisual.Y + rectHawVisual.Height / 2.0f) / this.Height;

            parent_frm.MoveMapForHawEye(ratioX, ratioY);
        }

        //对鹰眼类的初始化，进来的参数分别是父窗口地图类指针，鹰眼地图位图类
        public void InitHawEye(FormMap frm, Bitmap miniMap, Dictionary<string, Dictionary<string, Point>> devicesPt, Size mapSize)
        {
            this.parent_frm = frm;
            // The old bitmap is disposed unless the caller passes the same instance. The control
            // then keeps using the bitmap it was given and disposes it on the next replacement.
            if (this.miniMap != miniMap)
                this.miniMap.Dispose();
            this.miniMap = miniMap;
            this.mapSize = mapSize;
            Point pt = new Point();
            foreach (KeyValuePair<string, Dictionary<string, Point>> dev in devicesPt)
            {
                Dictionary<string, Point> nameDev = new Dictionary<string, Point>();
                mapPtDevices.Add(dev.Key, nameDev);
                foreach (KeyValuePair<string, Point> dev2 in dev.Value)
                {
                    pt = new Point();
                    // Scaling uses the control size at the time of this call, so the points do not
                    // follow later resizes. With a 2000x1000 map and a 200x100 control, a device
                    // at (500, 300) is drawn at (50, 30).
                    pt.X = (int)(((float)dev2.Value.X / mapSize.Width) * this.Width);
                    pt.Y = (int)(((float)dev2.Value.Y / mapSize.Height) * this.Height);
                    nameDev.Add(dev2.Key, pt);
                }
            }
        }

        public void SetVisualInfo(Rectangle rectSrcMap, Rectangle rectVisual)
        {
            // Ignored during a drag, so reported views cannot move the frame out from under the
            // mouse.
            if (isMouseDown)
                return;
            // rectVisual is in source-map coordinates: its position and size become fractions of
            // rectSrcMap, then control pixels. With map width 2000, visual X 500 and width 400,
            // and a 200-wide control, the frame gets X 50 and width 40.
            float origImgScaleX = (float)rectVisual.Width / rectSrcMap.Width;
            float origImgScaleY = (float)rectVisual.Height / rectSrcMap.Height;

            float offx = (float)rectVisual.X / rectSrcMap.Width;
            float offy = (float)rectVisual.Y / rectSrcMap.Height;

            rectHawVisual.Location = new Point((int)(offx * this.Size.Width), (int)(offy * this.Size.Height));
            rectHawVisual.Size = new Size((int)(origImgScaleX * this.Size.Width), (int)(origImgScaleY * this.Size.Height));
            // When the frame runs past the right or bottom edge, only its width or height is
            // trimmed to leave a 2-pixel margin; its position is not moved.
            if (rectHawVisual.X + rectHawVisual.Width > this.Width)
            {
                rectHawVisual.Width = this.Width - 2 - rectHawVisual.X;
            }
            if (rectHawVisual.Y + rectHawVisual.Height > this.Height)
            {
                rectHawVisual.Height = this.Height - 2 - rectHawVisual.Y;
            }

            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
