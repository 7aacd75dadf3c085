/*
 * Draws a month calendar with a side list of recording times onto a FormMap and turns clicks on it
 * into dates. InitData lays out a 7×7 cell grid from SrcPoint: a header row of weekday names and
 * six rows of days. It also places a month bar with arrow buttons above the grid and a bar with
 * today's date below it. SetParent has to supply the form first, because painting uses its size
 * and font. DrawCurShow, called by PaintAll, recomputes the cell ranges for the previous, current
 * and next month that the click handlers read, so clicks map to the right days only after a paint.
 * Dates that have recordings come from Player.PlayerBase and are drawn bold. Clicking a day loads
 * that day's times, and GetSelectedDate hands back the time picked from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace ForestFirePreventionGeography.MapElement
{
    class MonthCalenderElement
    {
        /// <summary>
        /// Cells are 30×20. CALENDAR_HEIGHT 140 is seven 20-pixel rows, and the 210-wide bars are
        /// seven 30-pixel columns.
        /// </summary>
        const int CELLWIDTH = 30;   // 日期格子大小
        const int CELLHEIGHT = 20;
        const int CELLNUM = 49;     // 49 个格子
        const int CELLROW = 7;      // 七行
        const int CELLCOL = 7;      // 七列
        const int CALENDAR_HEIGHT = 140;
        const int WIDTH_OF_SHOWLIST = 80;
        string area;
        string device;
        /// <summary>
        /// The header starts with Sunday, matching GetIndexOfWeek, which maps Sunday to 0.
        /// </summary>
        string[] weekinfo = { "日", "一", "二", "三", "四", "五", "六" };           // 日期最前边
        Rectangle[] rectsCell;
        Rectangle rectMonthInfo;        // 当前月信息栏矩形
        Rectangle rectCurInfo;          // 今天日期
        Rectangle rectMonthLeft;        // 月往前按钮
        Rectangle rectMonthRight;       // 月往后按钮
        /// <summary>
        /// Vertices of the two arrow triangles, computed in InitData.
        /// </summary>
        Point ptMonthLeftRT;
        Point ptMonthLeftRB;
        Point ptMonthLeftLM;
        Point ptMonthRightLT;
        Point ptMonthRightLB;
        Point ptMonthRightRM;
        Point[] ptsMonthLeft;
        Point[] ptsMonthRight;

        Font newFont = new Font("宋体", 9, FontStyle.Bold);             // 用在有视频日期用
        Rectangle rectBold = new Rectangle();                           // 相应位置的矩形

        Rectangle rectSel;          // 标记当前选中项（当前为哪一天就把哪一天当前设置为选中状态）
        int curFirstIndex;          // 记录当月开始的日期格子在数组中的索引
        int curLastIndex;

        private DateTime[] BoldedDates;         // 当前日期视频库存的所有日期
        /// <summary>
        /// Days of the shown month already drawn bold, so the plain pass in DrawCurShow skips them.
        /// </summary>
        List<int> listBoldDates;             // 为了判断 当前日期中的日期在视频库中对应的日，是否需要显示（已经显示了的就不显示）
        /// <summary>
        /// The shown and selected date. datetime takes a copy of it whenever bold dates are
        /// fetched, and that copy is the date used to fetch time records.
        /// </summary>
        DateTime curShowDate = DateTime.Now;
        DateTime datetime = DateTime.Now;
        bool isVisible = false;
        DateTime selTimeDate = new DateTime();
        bool bHasChooseItem = false;

        DateTime firstDayOfCurShow = DateTime.Now;       // 当前月的第一天
        DateTime lastDayOfCurShow = DateTime.Now;        // 当前月的最后一天
        DateTime firstShowDayOfLastMonth = DateTime.Now; // 当前月显示在界面的上个月开始日期
        DateTime lastShowDayOfLastMonth = DateTime.Now;  // 当前月显示在界面的上个月末尾日期
        DateTime firstShowDayOfNextMonth = DateTime.Now; // 当前月显示在界面的下个月的开始日期
        DateTime lastShowDayOfNextMonth = DateTime.Now;  // 当前月显示在界面的下个月的末尾日期
        /// <summary>
        /// Both are -1 when the month starts on a Sunday and no previous-month days are shown.
        /// </summary>
        int firstLastIndex, lastLastIndex;  // 记录当月的前一个小月显示的开始索引和结束索引
        int firstNextIndex, lastNextIndex;     // 记录当月后一个小月显示的开始索引和结束索引
        FormMap frm;

        DateTime[] timeList;        // 选中日期有视频的小时列表
        Rectangle[] rectsTimeList;  // 显示小时列表的矩形
        Rectangle rectShowList = new Rectangle();   // 显示时间列表的矩形

        /// <summary>
        /// Top-left of the grid. The month bar is drawn above it and the time list to its left.
        /// </summary>
        public Point SrcPoint = new Point();    // 标定起始点
        public MonthCalenderElement()
        {
            listBoldDates = new List<int>();
        }
        public void SetParent(FormMap frm)
        {
            this.frm = frm;
        }

        /// <summary>
        /// Sets the default area and device names, then computes every rectangle once from
        /// srcPoint. Calling it again with another point moves the whole calendar.
        /// </summary>
        public void InitData(Point srcPoint)
        {
            area = "计算机学院";
            device = "楼顶大镜头1";
            rectShowList.Width = WIDTH_OF_SHOWLIST;
            rectShowList.Height = CALENDAR_HEIGHT;
            firstLastIndex = lastLastIndex = firstNextIndex = lastNextIndex = 0;
            rectSel = new Rectangle();
            curLastIndex = curFirstIndex = 0;
            this.SrcPoint = srcPoint;

            rectCurInfo = new Rectangle();
            rectMonthInfo = new Rectangle();
            rectMonthInfo.X = SrcPoint.X;
            rectMonthInfo.Y = SrcPoint.Y - CELLHEIGHT;

            rectCurInfo.X = SrcPoint.X;
            rectCurInfo.Y = SrcPoint.Y + CALENDAR_HEIGHT;
            rectCurInfo.Width = rectMonthInfo.Width = 210;
            rectCurInfo.Height = rectMonthInfo.Height = CELLHEIGHT;

            rectMonthLeft = new Rectangle();
            rectMonthRight = new Rectangle();
            ptMonthLeftRT = new Point();
            ptMonthLeftRB = new Point();
            ptMonthLeftLM = new Point();
            ptMonthRightLT = new Point();
            ptMonthRightLB = new Point();
            ptMonthRightRM = new Point();
            rectMonthLeft.X = rectCurInfo.X;
            rectMonthLeft.Y = rectMonthInfo.Y;
            rectMonthLeft.Width = CELLWIDTH;
            rectMonthLeft.Height = CELLHEIGHT;
            rectMonthRight.X = rectMonthInfo.X + rectMonthInfo.Width - CELLWIDTH;
            rectMonthRight.Y = rectMonthInfo.Y;
            rectMonthRight.Width = CELLWIDTH;
            rectMonthRight.Height = CELLHEIGHT;
            // Shrinks each 30×20 button to a centered 14×10 box that holds its triangle.
            rectMonthLeft.Inflate(-8, -5);
            rectMonthRight.Inflate(-8, -5);
            ptMonthLeftLM = rectMonthLeft.Location;
            ptMonthLeftLM.Offset(0, rectMonthLeft.Height / 2);
            ptMonthLeftRT = rectMonthLeft.Location;
            ptMonthLeftRT.Offset(rectMonthLeft.Width, 0);
            ptMonthLeftRB = rectMonthLeft.Location;
            ptMonthLeftRB.Offset(rectMonthLeft.Width, rectMonthLeft.Height);
            ptMonthRightLT = rectMonthRight.Location;
            ptMonthRightLB = rectMonthRight.Location;
            ptMonthRightLB.Offset(0, rectMonthRight.Height);
            ptMonthRightRM = rectMonthRight.Location;
            ptMonthRightRM.Offset(rectMonthRight.Width, rectMonthRight.Height / 2);
            // The left triangle's tip is at the box's left middle and the right one's at its right
            // middle, so the two arrows point back and forward.
            this.ptsMonthLeft = new Point[] { ptMonthLeftRT, ptMonthLeftRB, ptMonthLeftLM };
            this.ptsMonthRight = new Point[] { ptMonthRightLT, ptMonthRightLB, ptMonthRightRM };

            this.rectsCell = new Rectangle[CELLNUM];
            int row = 0;
            int col = 0;
            // 根据参数设置每个格子的大小
            for (int i = 0; i < CELLNUM; i++)
            {
                // Example: i 10 gives row 1 and column 3, so the cell is at SrcPoint plus (90,
                // 20). Inflate(-1,-1) makes it 28×18, leaving a gap between cells.
                row = i / CELLROW;
                col = i % CELLCOL;
                rectsCell[i] = new Rectangle();
                rectsCell[i].Width = CELLWIDTH;
                rectsCell[i].Height = CELLHEIGHT;
                rectsCell[i].X = col * CELLWIDTH + SrcPoint.X;
                rectsCell[i].Y = row * CELLHEIGHT + SrcPoint.Y;
                rectsCell[i].Inflate(-1, -1);
            }
        }
        // 显示全部的工具条样子
        public void PaintAll(Graphics g)
        {
            // Everything is drawn to a bitmap the size of the form and copied in one DrawImage.
            // The bitmap and its Graphics are made and disposed on each paint.
            Bitmap bit = new Bitmap(frm.Width, frm.Height);  // 构造一个位图，解决闪烁
            Graphics graph = Graphics.FromImage(bit);
            this.DrawGrid(graph);
            this.DrawWeekInfo(graph);
            this.DrawCurDate(graph);
            this.DrawMonthInfo(graph);
            this.DrawCurShow(graph);
            ShowTimeList(graph);
            g.DrawImage(bit, 0, 0);
            graph.Dispose();
            bit.Dispose();
        }
        private void DrawGrid(Graphics g)
        {
            // Only cells 0–6, the weekday header row, are filled gray. All 49 are outlined.
            for (int i = 0; i < CELLCOL; i++)
            {
                g.FillRectangle(Brushes.DarkGray, rectsCell[i]);
            }
            for (int i = 0; i < CELLNUM; i++)
            {
                g.DrawRectangle(Pens.Black, rectsCell[i]);
            }
        }
        private void DrawWeekInfo(Graphics g)
        {
            for (int i = 0; i < CELLCOL; i++)
            {
                g.DrawString(this.weekinfo[i], frm.Font, Brushes.Black, rectsCell[i].X + 2, rectsCell[i].Y + 2);
            }
        }
        private void DrawCurDate(Graphics g)     // 左侧标示当前日期
        {
            g.DrawString(DateTime.Now.ToShortDateString(), frm.Font, Brushes.DarkBlue, rectCurInfo.X + 60, rectCurInfo.Y + 2);
        }
        private void DrawMonthInfo(Graphics g)        // 中间带按钮的显示日期的栏
        {
            g.FillRectangle(Brushes.DarkGray, rectMonthInfo);
            this.DrawMonthLeftBtn(g);
            this.DrawMonthRightBtn(g);
            g.DrawString(curShowDate.ToShortDateString(), frm.Font, Brushes.Black, rectMonthInfo.X + 60, rectMonthInfo.Y + 2);
        }
        private void DrawMonthLeftBtn(Graphics g)     // 前按钮
        {
            g.DrawRectangle(Pens.Black, rectMonthLeft);
            g.FillPolygon(Brushes.Green, ptsMonthLeft);
        }
        private void DrawMonthRightBtn(Graphics g)    // 后按钮
        {
            g.DrawRectangle(Pens.Black, rectMonthRight);
            g.FillPolygon(Brushes.Green, ptsMonthRight);
        }

        /// <summary>
        /// Each recording date inside [first, last] goes to cell start + day - 1. Example: start 10
        /// and day 5 give cell 14. The day is also recorded so it is not drawn again in plain type.
        /// </summary>
        private void DrawBoldsDate(DateTime first, DateTime last, int start, Graphics g)  // 画有视频的小月 first 当前显示日历的起始日, last 结束日, start 起始的格子索引
        {
            listBoldDates.Clear();
            if (BoldedDates != null && BoldedDates.Length > 0)
            {
                foreach (var dt in BoldedDates)
                {
                    if (dt.Date >= first.Date && dt.Date <= last.Date)
                    {
                        listBoldDates.Add(dt.Day);      // 记下加粗的天，下边显示粗体日期的时候不再重复显示
                        rectBold = rectsCell[start + dt.Day - 1];
                        g.DrawString(dt.Day + "", this.newFont, Brushes.Black, rectBold.X + 5, rectBold.Y + 2);
                    }
                }
            }
        }
        private void DrawCurShow(Graphics g)     // 显示当前的样子
        {
            // Subtracting Day - 1 gives the 1st of the month, and one month later minus one day
            // gives its last day.
            firstDayOfCurShow = curShowDate.AddDays(-curShowDate.Day + 1);          // 当月的第一天
            lastDayOfCurShow = firstDayOfCurShow.AddMonths(1).AddDays(-1);     // 当月的最后一天

            int days = DateTime.DaysInMonth(curShowDate.Year, curShowDate.Month);    // 得到当月的天数
            string first = firstDayOfCurShow.DayOfWeek.ToString();
            int firstIndex = this.GetIndexOfWeek(first);

            // firstIndex is the weekday of the 1st, with Sunday as 0. It equals the number of
            // previous-month days shown at the start of the first day row.
            if (firstIndex == 0)
                firstLastIndex = lastLastIndex = -1;
            else
            {
                firstLastIndex = 7;                // 在上个月结束日期之前已经有了一行，所以索引就往下走七个格子
                lastLastIndex = 7 + firstIndex - 1;
            }
            firstShowDayOfLastMonth = firstDayOfCurShow.AddDays(-firstIndex);            // 当月显示的上个月的开始天
            lastShowDayOfLastMonth = firstShowDayOfLastMonth.AddDays(firstIndex - 1);    // 当月显示的上个月的结尾天
            int d = 1;
            // Example: a 30-day month starting on a Wednesday has firstIndex 3. Cells 7–9 hold
            // previous-month days, cells 10–39 the month, and cells 40–48 the nine next-month
            // days. The largest case, a Saturday start with 31 days, ends at cell 43.
            curFirstIndex = 7 + firstIndex;     // 因为上月的日子还是在第一行，所以当月的起始索引不在意上个月的有多少，固定加7
            curLastIndex = curFirstIndex + days - 1;                 // 当前月的结束格子索引

            firstShowDayOfNextMonth = lastDayOfCurShow.AddDays(1);           // 当月显示的下个月的起始天
            // Adds 48 - curLastIndex days, the number of trailing cells after the month.
            lastShowDayOfNextMonth = lastDayOfCurShow.AddDays(CELLNUM - curLastIndex - 1);     // 当月显示的下个月的结尾天
            firstNextIndex = curFirstIndex + 1;
            lastNextIndex = CELLNUM - curLastIndex - 1;

            // The cell of curShowDate's day is filled dark green under its text.
            rectSel = this.rectsCell[curFirstIndex + curShowDate.Day - 1];           // 选中格子
            g.FillRectangle(Brushes.DarkGreen, rectSel);
            this.DrawBoldsDate(this.firstDayOfCurShow, this.lastDayOfCurShow, curFirstIndex, g);    // 先画有日期的视频

            // Days 1..days go to consecutive cells from curFirstIndex. Bold days are skipped
            // because DrawBoldsDate already wrote them.
            for (int i = 7 + firstIndex; i < CELLNUM && d <= days; i++, d++)    // 画当前月
            {
                if (!listBoldDates.Contains(d))      // 非粗体的日子不随时间改变形式
                    g.DrawString(d + "", frm.Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
            }
            if (firstLastIndex != -1)   // 上个月至少有一天
            {
                // Previous-month days count up from firstShowDayOfLastMonth and end on that
                // month's last day, just before the 1st.
                d = firstShowDayOfLastMonth.Day;
                for (int i = 7; i < curFirstIndex; ++i)       // 画上个月的最后一周
                {
                    g.DrawRectangle(Pens.DarkGray, rectsCell[i]);
                    g.DrawString(d + "", frm.Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
                    d++;
                }
            }
            d = firstShowDayOfNextMonth.Day;
            for (int i = curLastIndex + 1; i < CELLNUM; i++)      // 画下个月的第一周
            {
                g.DrawRectangle(Pens.DarkGray, rectsCell[i]);
                g.DrawString(d + "", frm.Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
                d++;
            }
        }
        /// <summary>
        /// Turns the English DayOfWeek name into a column number. Any other string gives 0.
        /// </summary>
        private int GetIndexOfWeek(string week)   // 计算当月的第一天前有多少上个月在显示
        {
            int res = 0;
            switch (week)
            {
                case "Monday":
                    res = 1;
                    break;
                case "Tuesday":
                    res = 2;
                    break;
                case "Wednesday":
                    res = 3;
                    break;
                case "Thursday":
                    res = 4;
                    break;
                case "Friday":
                    res = 5;
                    break;
                case "Saturday":
                    res = 6;
                    break;
                case "Sunday":
                    res = 0;
                    break;
            }
            return res;
        }
        // 鼠标点击
        public void ByMouseClick(Point pt)
        {
            if (this.rectMonthLeft.Contains(pt))             // 向左对应月往前移动
            {
                // AddMonths keeps the day but clamps it to the target month's length.
                this.curShowDate = this.curShowDate.AddMonths(-1);
                this.GetBoldDates();
                frm.Invalidate();
            }
            else if (this.rectMonthRight.Contains(pt))            // 向右对应月往后移动
            {
                this.curShowDate = this.curShowDate.AddMonths(1);
                this.GetBoldDates();
                frm.Invalidate();
            }
            else if (this.rectCurInfo.Contains(pt))             // 点击标示当前日期值刷新并回到当前日期状态（即修改显示日期时间）
            {
                this.curShowDate = DateTime.Now;
                this.GetBoldDates();
                frm.Invalidate();
            }

            this.CheckInvalidGrid(pt);      // 非当前月部分格子点击
            this.CheckValidGrid(pt);        // 当前月格子点击
            this.MouseClickTimeItem(pt);    // 鼠标在时间列表中点击
        }
        /// <summary>
        /// Clicks on gray previous- or next-month cells select that date, using the ranges from the
        /// last DrawCurShow. Example: cell 8 selects firstShowDayOfLastMonth plus one day. The next
        /// paint then redraws the calendar for that month.
        /// </summary>
        private void CheckInvalidGrid(Point pt)
        {
            for (int i = 7; i < curFirstIndex; i++)
            {
                if (rectsCell[i].Contains(pt))
                {
                    this.curShowDate = this.firstShowDayOfLastMonth.AddDays(i - 7);
                    this.UpdateTheTimeList();
                    frm.Invalidate();
                    break;
                }
            }
            for (int i = this.curLastIndex + 1; i < CELLNUM; i++)
            {
                if (rectsCell[i].Contains(pt))
                {
                    this.curShowDate = this.firstShowDayOfNextMonth.AddDays(i - curLastIndex - 1);
                    this.UpdateTheTimeList();
                    frm.Invalidate();
                    break;
                }
            }
        }

        private void CheckValidGrid(Point pt)      // 确定当前月格子点击选中值
        {
            // Example: the cell at curFirstIndex + 4 selects the 5th day of the shown month.
            for (int i = curFirstIndex; i <= curLastIndex; i++)           // 当前月的格子点击
            {
                if (rectsCell[i].Contains(pt))              // 选中当前点击的日由当月第一天加上索引得到的日期
                {
                    // 由当前月第一天和索引确定当前点击的时间
                    curShowDate = firstDayOfCurShow.AddDays(i - curFirstIndex);
                    this.UpdateTheTimeList();
                    frm.Invalidate();
                    break;
                }
            }
        }
        /// <summary>
        /// Changes only the shown date. Bold dates and the time list are not fetched again here.
        /// </summary>
        public void SetDate(DateTime dt)
        {
            curShowDate = dt;
        }
        public void SetDeviceInfo(string area, string device)     // 设置当前区域、设备信息，用来确定从服务器获取哪些视频用来显示
        {
            this.area = area;
            this.device = device;
            this.UpdateTheTimeList();
        }
        /// <summary>
        /// Uses curShowDate's year and month for the request, and keeps the exact date in datetime
        /// for UpdateTheTimeList.
        /// </summary>
        private void GetBoldDates()
        {
            datetime = curShowDate;
            BoldedDates = Player.PlayerBase.GetAreaDeviceMonthDates(this.area, this.device, this.datetime);
        }

        // 显示小时列表
        private void ShowTimeList(Graphics g)
        {
            // isVisible is set by UpdateTheTimeList when records exist, and is cleared once a time
            // is picked or read.
            if (isVisible)    // 有视频日才显示
            {
                if (timeList != null && timeList.Length > 0)
                {
                    g.DrawRectangle(Pens.DarkGray, rectShowList);
                    for (int i = 0; i < timeList.Length; i++)
                    {
                        g.FillRectangle(Brushes.LightBlue, rectsTimeList[i]);
                        g.DrawString(this.timeList[i].ToLongTimeString(), frm.Font, Brushes.Black, rectsTimeList[i].Location);
                    }
                }
            }
        }
        void UpdateTheTimeList()      // 确定当前日有视频的小时将小时填入列表
        {
            this.GetBoldDates();             // 获取当前月的加粗日期。将加粗的日期一同显示出来
            // The 80-wide list sits just left of the grid, aligned with its top.
            rectShowList.X = SrcPoint.X - rectShowList.Width;       // 列表放在日历左侧
            rectShowList.Y = SrcPoint.Y;
            timeList = Player.PlayerBase.GetAreaDeviceDateRecords(area, device, datetime);     // 由当前选中日期、视频区域、设备名获取当天的小时时间列表
            if (timeList != null && timeList.Length > 0)
            {
                rectsTimeList = new Rectangle[timeList.Length];
                for (int i = 0; i < timeList.Length; i++)
                {
                    rectsTimeList[i] = new Rectangle();
                    rectsTimeList[i].X = rectShowList.X;
                    // Entries are stacked 20 pixels apart and shrunk 3 pixels per side. Example:
                    // entry 2 starts at SrcPoint.Y + 40, before inflating.
                    rectsTimeList[i].Y = rectShowList.Y + i * CELLHEIGHT;
                    rectsTimeList[i].Width = rectShowList.Width;
                    rectsTimeList[i].Height = CELLHEIGHT;
                    rectsTimeList[i].Inflate(-3, -3);
                }
                isVisible = true;
            }
            else
                isVisible = false;
        }

        private void MouseClickTimeItem(Point pt)      // 鼠标在时间列表中点击
        {
            // Only a visible list reacts. When the list is hidden, the previous choice flag is
            // kept.
            if (rectsTimeList != null && rectsTimeList.Length > 0 && isVisible)
            {
                for (int i = 0; i < rectsTimeList.Length; i++)
                {
                    if (rectsTimeList[i].Contains(pt))
                    {
                        bHasChooseItem = true;
                        selTimeDate = timeList[i];
                        isVisible = false;
                        break;
                    }
                    // Each entry that misses clears the flag, so it ends up true only when an
                    // entry was hit. A hit also hides the list.
                    bHasChooseItem = false;
                }
            }
        }

        /// <summary>
        /// selDate is left unchanged when nothing was chosen. The list is always hidden here, but
        /// bHasChooseItem is kept, so a repeat call gives the same answer until the next click on
        /// the list.
        /// </summary>
        public bool GetSelectedDate(ref DateTime selDate)      // 通过时间列表选择日期。返回是否有选中项和得到选中日期
        {
            if (bHasChooseItem)
            {
                selDate = this.selTimeDate;
            }
            isVisible = false;
            return bHasChooseItem;
        }
    }
}
