/*
 * Draws a zoomable, pannable tick axis with a draggable cursor inside a rectangle on the owning
 * FormMain, and reports which tick the cursor points at. The axis is a virtual strip lenTimesX =
 * times * Width pixels long, and only the window startX..endX is shown, with ticks every cell =
 * lenTimesX / 100 pixels. InitData must run before any mouse or paint call. A press in the cursor
 * drags the cursor, a press elsewhere in the frame pans the window, and the wheel changes times
 * around the mouse point; each change calls Invalidate on the form. The DateTime properties are
 * only stored and read back here.
 */
using System;
using System.Linq;
using System.Drawing;

namespace ForestFirePreventionGeography.MapElement
{
    class TimeAsix
    {//时间轴
        const int CURSOR_WIDTH = 5;
        /// <summary>
        /// At zoom 1 the axis spans 100 ticks: InitData trims Width to a multiple of this value,
        /// and cell is the virtual length divided by it.
        /// </summary>
        const int WHOLE_CELL_WIDTH = 100;
        private int MAX_TIMES;//放大最大倍数  比如5，1秒分成5格 
        private Rectangle ClientRect;//框架
        private Rectangle CursorRect;//光标

        /// <summary>
        /// Current zoom level, kept between 1 and MAX_TIMES by the wheel; it multiplies both the
        /// virtual length and the cursor width.
        /// </summary>
        private int times;

        /// <summary>
        /// Virtual length in pixels, times * Width. After each pan or zoom, startX and endX lie
        /// within it, with 0 &lt;= startX and endX &lt;= lenTimesX.
        /// </summary>
        private int lenTimesX;
        private int startX;
        private int endX;
        /// <summary>
        /// Pixels per tick at the current zoom; Width 500 gives 5 at zoom 1 and 10 at zoom 2, so
        /// 100 / times ticks fit in the frame.
        /// </summary>
        private int cell;

        /// <summary>
        /// Invalidated after each drag or zoom; its Font is used for the tick labels.
        /// </summary>
        private FormMain frm;

        private DateTime m_startShowTime;//开始显示时间
        private DateTime m_endShowTime;//结束显示时间
        private DateTime m_startRecordTime;//开始记录时间
        private DateTime m_endRecordTime;//结束记录时间
        private DateTime m_curTime;//当前时间

        public DateTime startShowTime
        {
            get { return m_startShowTime; }
            set { m_startShowTime = value; }
        }
        public DateTime endShowTime
        {
            get { return m_endShowTime; }
            set { m_endShowTime = value; }
        }
        public DateTime startRecordTime
        {
            get { return m_startRecordTime; }
            set { m_startRecordTime = value; }
        }
        public DateTime endRecordTime
        {
            get { return m_endRecordTime; }
            set { m_endRecordTime = value; }
        }
        public DateTime curTime
        {
            get { return m_curTime; }
            set { m_curTime = value; }
        }
        public Point Location { set { ClientRect.Location = value; } get { return ClientRect.Location; } }
        public int Width { set { ClientRect.Width = value; } get { return ClientRect.Width; } }
        public int Height { set { ClientRect.Height = value; } get { return ClientRect.Height; } }

        public int Times { set { times = value; } get { return times; } }

        public Rectangle Cursor { get { return CursorRect; } }

        private bool m_checkCursor;
        private bool m_checkAsix;

        public bool bCheckCursor
        {
            get { return m_checkCursor; }
            set { m_checkCursor = value; }
        }

        public bool bCheckAsix
        {
            get { return m_checkAsix; }
            set { m_checkAsix = value; }
        }

        /// <summary>
        /// Last mouse positions for cursor and axis drags; each move measures its offset from the
        /// previous one.
        /// </summary>
        private Point hitPt = new Point();
        private Point offPoint = new Point();
        private Point hitAsixPt = new Point();
        private Point offAsix = new Point();


        public TimeAsix(FormMain frm)
        {
            this.frm = frm;
            startX = 0;
            endX = 0;
            bCheckCursor = false;
            bCheckAsix = false;
        }
        /// <summary>
        /// 初始化时间轴
        /// </summary>
        /// <param name="location">起始坐标</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高</param>
        /// <param name="max_times">最大倍数</param>
        /// <param name="times">当前倍数</param>
        public void InitData(Point location, int width, int height, int max_times, int times)
        {
            // Width is trimmed down to a multiple of 100, so 537 becomes 500. A width under 100
            // becomes 0, so width needs to be at least 100 for cell to be non-zero.
            int tmp = width % WHOLE_CELL_WIDTH;
            if (tmp != 0)
            {
                tmp = width / WHOLE_CELL_WIDTH;
                width = tmp * WHOLE_CELL_WIDTH;
            }
            this.times = times;
            MAX_TIMES = max_times;
            ClientRect = new Rectangle(location, new Size(width, height));
            // The cursor starts at the frame's left edge, at full frame height and CURSOR_WIDTH
            // pixels wide per zoom level.
            CursorRect = new Rectangle(location, new Size(CURSOR_WIDTH * times, height));
            CursorRect.X = location.X;

            startX = 0;
            // The window starts at the beginning of the virtual strip.
            endX = Width;

            lenTimesX = times * Width;
            cell = (lenTimesX) / WHOLE_CELL_WIDTH;//这里有精度误差问题
        }
        //鼠标按下的处理
        public void OnMouseDown(Point pt)
        {
            // Both hit tests run. A press inside the cursor starts a cursor drag, and a press in
            // the frame but outside the cursor starts an axis pan, so at most one of them starts.
            CursorHitTick(pt);
            AsixHitTick(pt);
        }
        public void OnMouseMove(Point pt)
        {
            CursorMoveTick(pt);
            AsixMoveTick(pt);
        }
        public void OnMouseUp()
        {
            bCheckAsix = false;
            bCheckCursor = false;
        }

        private void CursorHitTick(Point pt)
        {
            if (CursorRect.Contains(pt))
            {
                hitPt = pt;
                bCheckCursor = true;
            }
            else
            {
                // A missed press clears any stale cursor drag; the axis flag is cleared only by
                // OnMouseUp.
                bCheckCursor = false;
            }

        }

        private void CursorMoveTick(Point pt)
        {
            offPoint.X = 0;
            offPoint.Y = 0;
            if (bCheckCursor)
            {
                offPoint.X = pt.X - hitPt.X;
                offPoint.Y = pt.Y - hitPt.Y;

                hitPt = pt;
                // The cursor's left edge is clamped to the range ClientRect.X to ClientRect.X +
                // Width, so at the right limit the cursor extends past Width by its own width.
                CursorRect.X += offPoint.X;
                if (CursorRect.X <= ClientRect.X)
                    CursorRect.X = ClientRect.X;
                if (CursorRect.X >= ClientRect.X + Width) CursorRect.X = ClientRect.X + Width;
                frm.Invalidate();
            }

        }

        private void AsixHitTick(Point pt)
        {
            if (!CursorRect.Contains(pt) && ClientRect.Contains(pt))
            {
                bCheckAsix = true;
                hitAsixPt = pt;
                Console.WriteLine("Asix start to move!");
            }
        }


        private void AsixMoveTick(Point pt)
        {
            offAsix.X = offAsix.Y = 0;
            if (bCheckAsix)
            {
                offAsix.X = pt.X - hitAsixPt.X;
                offAsix.Y = pt.Y - hitAsixPt.Y;

                hitAsixPt = pt;

                // Dragging right lowers startX, so the ticks follow the mouse. The window is then
                // clamped to the strip; with Width 500 at zoom 2, lenTimesX is 1000, so startX
                // stays within 0..500.
                startX -= (offAsix.X);
                endX = startX + Width;

                if (startX <= 0)
                {
                    startX = 0;
                    endX = startX + Width;
                }

                if (endX >= lenTimesX)
                {
                    endX = lenTimesX;
                    startX = endX - Width;
                }
                frm.Invalidate();
            }
        }

        private void AdjustPt(ref Point pt)
        {
            // Converts a point given in the same coordinates as Location into one relative to the
            // axis's top-left corner.
            int offsetX = -Location.X;
            int offsetY = -Location.Y;
            pt.Offset(offsetX, offsetY);
        }
        public void MouseWheelTick(int delta, Point pt)
        {

            AdjustPt(ref pt);

            // Each call changes the zoom by at most one step whatever the size of delta, staying
            // within 1..MAX_TIMES. ZoomCellInfo still runs when the zoom does not change, with a
            // scale of zero.
            int oldtimes = times;
            if (delta > 0 && times < MAX_TIMES)
            {
                times++;
                lenTimesX = times * Width;
            }

            if (delta < 0 && times > 1)
            {
                times--;
                lenTimesX = times * Width;
            }
            ZoomCellInfo(pt, oldtimes, times);
            frm.Invalidate();
        }

        private void ZoomCellInfo(Point pt, int oldtimes, int newtimes)
        {
            // Keeps the strip position under the mouse fixed: that position is scaled by newtimes
            // / oldtimes, then startX moves so it stays at the same local X. With Width 500, zoom
            // going from 1 to 2, startX 0 and the mouse at local X 100, sx goes from 100 to 200
            // and startX becomes 100. The tick under the mouse is 100 / 5 = 20 before and (100 +
            // 100) / 10 = 20 after.
            float scalar = (float)(newtimes - oldtimes) / oldtimes;

            //鼠标相对于轴起始横坐标
            int sx = pt.X + startX;
            //加上缩放比例得到 缩放后的startX起始坐标
            sx += (int)(scalar * sx);
            startX = sx - pt.X;
            endX = startX + Width;

            //左边界精度控制
            if (startX <= 0)
            {
                startX = 0;
                endX = Width;
            }

            // A window that would pass the end of the strip is pinned to the end; at zoom 1,
            // lenTimesX equals Width, so startX ends at 0.
            if (endX >= lenTimesX)
            {
                endX = lenTimesX;
                startX = lenTimesX - Width;
            }



            // Tick spacing and cursor width follow the new zoom, but the cursor keeps its screen
            // X, so the tick it points at can change.
            cell = (lenTimesX) / WHOLE_CELL_WIDTH;
            CursorRect.Width = times * CURSOR_WIDTH;
        }

        public void PaintAll(Graphics g)
        {
            DrawClientFrm(g);
            DrawAsix(g);
            DrawCursor(g);
        }

        private void DrawClientFrm(Graphics g)
        {
            // The frame is drawn and filled cell pixels wider than Width, which leaves room for
            // the last tick line, drawn one cell to the right.
            g.DrawRectangle(Pens.Blue, ClientRect.X, ClientRect.Y, ClientRect.Width + cell, Height);
            g.FillRectangle(Brushes.Blue, ClientRect.X, ClientRect.Y, ClientRect.Width + cell, Height);
        }

        private void DrawAsix(Graphics g)
        {
            // The first index is derived from end, not from startX, as start = end - Width / cell.
            // Width / cell + 1 lines are drawn, each shifted one cell right of (i - start) * cell.
            int start = startX / cell;
            int end = endX / cell;
            start = end - Width / cell;

            for (int i = start; i <= end; i++)
            {
                g.DrawLine(Pens.Black, Location.X + (i - start) * cell + cell, Location.Y, Location.X + (i - start) * cell + cell, Location.Y + Height);
                // Labels every (MAX_TIMES + 1 - times)-th tick index, so deeper zoom labels more
                // ticks; with MAX_TIMES 5, every 5th tick is labelled at zoom 1 and every tick at
                // zoom 5. Each label sits 5 pixels left of its line.
                if (i % (MAX_TIMES + 1 - times) == 0) g.DrawString(i + "", frm.Font, Brushes.Black, Location.X + (i - start) * cell - 5 + cell, Location.Y);
            }

        }

        private void DrawCursor(Graphics g)
        {
            g.FillRectangle(Brushes.DarkGreen, CursorRect);
        }

        public int GetCursorValue()
        {
            // Tick index at the cursor's left edge: its offset inside the frame plus startX,
            // divided by cell. With Location.X 10, cursor X 110, startX 100 and cell 10, this
            // gives (100 + 100) / 10 = 20.
            return (CursorRect.X - Location.X + startX) / cell;
        }

    }
}
