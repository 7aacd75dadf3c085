/*
 * Shows a map image scaled by a zoom factor between 0.5 and 2 and placed at an origin offset in
 * the window; a left-button drag pans it and the wheel zooms it. Every change to zoom or origin
 * goes through SetView, which clamps the origin against the window edges and returns how far the
 * origin moved. Changes outside a drag also call the virtual OnMapChanged with that delta and a
 * zoom flag. A drag only records the delta in OffPoint before MouseMove is raised.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ForestFirePreventionGeography
{
    //
    // 地图窗口：显示地图，拖动平移，滚轮缩放
    public class FormMap : Form
    {
        const float MinTimes = 0.5f;
        const float MaxTimes = 2f;

        #region 字段属性
        //
        // 每个地图像素代表的米数
        public float MapScale { get { return 15f; } }

        //
        // 每个地图像素显示为多少个窗口像素
        public float Times { get { return times; } }

        //
        // 本次拖动的偏移量，不在拖动时为 (0,0)
        public Point OffPoint { get { return offPoint; } }

        protected Size MapSize { get { return map.Size; } }

        //
        // 可见部分在地图上的矩形
        protected Rectangle VisibleRect
        {
            get
            {
                // With origin (-300, -200), Times 2 and a 1200x800 client, this gives (150, 100,
                // 600, 400) in map pixels.
                return new Rectangle((int)(-mapOffset.X / times), (int)(-mapOffset.Y / times),
                    (int)(ClientSize.Width / times), (int)(ClientSize.Height / times));
            }
        }

        private Bitmap map;
        private float times = 1f;
        private Point mapOffset = new Point();    // 地图原点在窗口中的位置
        private Point offPoint = new Point();
        private Point ptDown = new Point();
        private bool isDragging = false;
        #endregion

        public FormMap()
        {
            map = new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "map", "Map.jpg"));
            DoubleBuffered = true;
        }

        /// <summary>
        /// 地图坐标转为窗口坐标
        /// </summary>
        public Point MapToClient(Point pt)
        {
            // At Times 2 with origin (-300, -200), map point (200, 150) lands at window point
            // (100, 100).
            return new Point((int)(pt.X * times) + mapOffset.X, (int)(pt.Y * times) + mapOffset.Y);
        }

        /// <summary>
        /// 鹰眼移动：把地图宽高的该比例处移到窗口中央
        /// </summary>
        public void MoveMapForHawEye(float ratioX, float ratioY)
        {
            CenterMap(new PointF(ratioX * map.Width, ratioY * map.Height));
        }

        /// <summary>
        /// 把地图上的点移到窗口中央
        /// </summary>
        protected void CenterMap(PointF pt)
        {
            // The origin is chosen so the scaled point lands at the window centre; near the map
            // edges SetView clamps it and the point ends up off-centre.
            MoveView(times, new Point(ClientSize.Width / 2 - (int)(pt.X * times), ClientSize.Height / 2 - (int)(pt.Y * times)));
        }

        /// <summary>
        /// 设置缩放比和地图原点（地图不离开窗口），返回原点的偏移量
        /// </summary>
        private Point SetView(float times, Point offset)
        {
            // The allowed origin range is [client size - scaled map size, 0]. When the scaled map
            // is smaller than the window, Max yields a positive value and Min pins the origin to
            // 0, which keeps the map at the top-left.
            offset.X = Math.Min(0, Math.Max(offset.X, ClientSize.Width - (int)(map.Width * times)));
            offset.Y = Math.Min(0, Math.Max(offset.Y, ClientSize.Height - (int)(map.Height * times)));
            // The delta is taken from the clamped origin before mapOffset is overwritten.
            Point off = new Point(offset.X - mapOffset.X, offset.Y - mapOffset.Y);
            this.times = times;
            mapOffset = offset;
            Invalidate();
            return off;
        }

        /// <summary>
        /// 不是拖动时改变可视区域
        /// </summary>
        private void MoveView(float times, Point offset)
        {
            // Compared before SetView overwrites this.times.
            bool zoom = times != this.times;
            Point off = SetView(times, offset);
            OnMapChanged(off.X, off.Y, zoom);
        }

        /// <summary>
        /// 可视区域改变，拖动时不调用
        /// </summary>
        /// <param name="offX">水平偏移量</param>
        /// <param name="offY">垂直偏移量</param>
        /// <param name="zoom">是否缩放</param>
        protected virtual void OnMapChanged(int offX, int offY, bool zoom)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(map, mapOffset.X, mapOffset.Y, map.Width * times, map.Height * times);
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Re-clamps the current origin for the new window size; the null check skips any
            // resize that arrives before the constructor has loaded the map.
            if (map != null)
                MoveView(times, mapOffset);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                ptDown = e.Location;
            }
        }

        /// <summary>
        /// 拖动地图：先记下偏移量，再引发 MouseMove
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Reset on every move so that OffPoint stays empty unless this move actually dragged
            // the map.
            offPoint = new Point();
            if (isDragging)
            {
                offPoint = SetView(times, new Point(mapOffset.X + e.X - ptDown.X, mapOffset.Y + e.Y - ptDown.Y));
                // The next move measures from here, so each delta covers only one move.
                ptDown = e.Location;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            isDragging = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// 滚轮缩放，鼠标下的地图点不动
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            float t = Math.Max(MinTimes, Math.Min(MaxTimes, e.Delta > 0 ? times * 1.25f : times / 1.25f));
            // Keeps the map point under the cursor fixed. With Times 1, origin x -100, cursor x
            // 400 and the wheel turned up, t is 1.25 and the origin before clamping is 400 - 500 *
            // 1.25 = -225, so map x 500 still lands at 400. At a zoom limit t equals times, and
            // the change is reported as a pan.
            MoveView(t, new Point(e.X - (int)((e.X - mapOffset.X) * t / times), e.Y - (int)((e.Y - mapOffset.Y) * t / times)));
        }
    }
}
