/*
 * Draws a month calendar as a user control, prints days that have records in bold, and lets the
 * user pick one record time of a day. A 7x7 grid holds a Sunday-first weekday header and six rows
 * of days, including spill-over days of neighbouring months, between a month bar with arrows and a
 * today bar. OnLoad builds every layout rectangle; each paint recomputes the shown month's cell
 * range and boundary dates, which the click handlers then read. Clicking a day queries PlayerBase
 * for the month's record dates and the day's record times, lists the times left of the grid, and a
 * clicked item is kept for GetSelectedDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Player;

namespace ForestFirePreventionGeography
{
    public partial class MonthlyCalendar : UserControl
    {
        /// <summary>
        /// The control paints itself entirely in OnPaint with double buffering; listBoldDates is
        /// created here because DrawBoldsDate clears it on every paint.
        /// </summary>
        public MonthlyCalendar()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.AllPaintingInWmPaint |
              ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            listBoldDates = new List<int>();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Fixed default area and device used for record queries until SetDeviceInfo replaces
            // them.
            area = "计算机学院";
            device = "楼顶大镜头1";
            //
            // 展示记录列表的矩形
            rectShowList.Width = WIDTH_OF_SHOWLIST;
            rectShowList.Height = CALENDAR_HEIGHT;

            //
            // 初始化边界
            firstLastIndex = lastLastIndex = firstNextIndex = lastNextIndex = 0;
            rectSel = new Rectangle();
            curFirstIndex = curLastIndex = 0;

            // All layout is built from SrcPoint, the top-left of the grid: with (90, 20) and 30x20
            // cells the grid spans x 90-300 and y 20-160, the month bar sits at y 0 above it and
            // the today bar at y 160 below it, both 210 wide.
            SrcPoint.X = 90;
            SrcPoint.Y = CELLHEIGHT;

            rectCurInfo = new Rectangle();
            rectMonthInfo = new Rectangle();
            rectMonthInfo.X = SrcPoint.X;
            rectMonthInfo.Y = SrcPoint.Y - CELLHEIGHT;
            rectCurInfo.X = SrcPoint.X;
            rectCurInfo.Y = SrcPoint.Y + CELLROW * CELLHEIGHT;
            rectCurInfo.Width = rectMonthInfo.Width = CELLCOL * CELLWIDTH;
            rectCurInfo.Height = rectMonthInfo.Height = CELLHEIGHT;

            //
            // 两个按钮的矩形区域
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

            // The buttons shrink by 8 and 5 on each side, so the left one becomes a 14x10 box at
            // (98, 5) and the right one at (278, 5); clicks are tested against these smaller
            // boxes.
            rectMonthLeft.Inflate(-8, -5);
            rectMonthRight.Inflate(-8, -5);
            // The left triangle runs right-top, right-bottom, left-middle, e.g. (112,5), (112,15),
            // (98,10), so it points left; the right triangle mirrors it.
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

            ptsMonthLeft = new Point[3] { ptMonthLeftRT, ptMonthLeftRB, ptMonthLeftLM };
            ptsMonthRight = new Point[3] { ptMonthRightLT, ptMonthRightLB, ptMonthRightRM };

            //
            // 日历控件 7 行 7 列的矩形区域
            rectsCell = new Rectangle[CELLNUM];
            int row = 0, col = 0;
            // Cell i sits at row i/7, column i%7; row 0 is the weekday header and rows 1-6 hold
            // days. Each cell is inset by 1 pixel, so cell 8 starts at (121, 41) with size 28x18.
            for (int i = 0; i < CELLNUM; i++)
            {
                row = i / CELLCOL;
                col = i % CELLCOL;
                rectsCell[i] = new Rectangle();
                rectsCell[i].Width = CELLWIDTH;
                rectsCell[i].Height = CELLHEIGHT;
                rectsCell[i].X = col * CELLWIDTH + SrcPoint.X;
                rectsCell[i].Y = row * CELLHEIGHT + SrcPoint.Y;
                rectsCell[i].Inflate(-1, -1);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            // Everything is drawn into an offscreen bitmap and copied in one call, with the record
            // list drawn last.
            Bitmap tmp = new Bitmap(this.Width, this.Height);
            Graphics p = Graphics.FromImage(tmp);
            DrawGrid(p);
            DrawWeekInfo(p);
            DrawCurDate(p);
            DrawMonthInfo(p);
            DrawCurShow(p);
            ShowTimeList(p);
            g.DrawImage(tmp, 0, 0);
            p.Dispose();
            tmp.Dispose();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The arrows move the shown month by one, AddMonths keeping the day or clamping it to
            // the month's end (the 31st becomes the 30th in a 30-day month); the today bar jumps
            // back to now. Bold dates are refetched for the new month.
            Point point = e.Location;
            if (rectMonthLeft.Contains(point))
            {
                curShowDate = curShowDate.AddMonths(-1);
                GetBoldDates();
                Invalidate();
            }
            else if (rectMonthRight.Contains(point))
            {
                curShowDate = curShowDate.AddMonths(1);
                GetBoldDates();
                Invalidate();
            }
            else if (rectCurInfo.Contains(point))
            {
                curShowDate = DateTime.Now;
                GetBoldDates();
                Invalidate();
            }
            // These checks run on every click and use the cell indexes from the last paint, since
            // Invalidate only queues a repaint; their cell ranges are disjoint and the bars lie
            // outside the grid, so one click changes the date at most once.
            CheckInvalidGrid(point);
            CheckValidGrid(point);
            MouseClickTimeItem(point);
        }

        private void DrawGrid(Graphics g)
        {
            // Only the first row, the weekday header, is filled; all 49 cells get a black outline.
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
                // The header is Sunday first, matching GetIndexOfWeek returning 0 for Sunday.
                g.DrawString(weekinfo[i], Font, Brushes.Black, rectsCell[i].X + 2, rectsCell[i].Y + 2);
            }
        }

        private void DrawCurDate(Graphics g)
        {
            // The bottom bar always shows today's date rather than the shown one; clicking it
            // returns the calendar to today.
            g.DrawString(DateTime.Now.ToShortDateString(), Font, Brushes.DarkBlue, rectCurInfo.X + 60, rectCurInfo.Y + 2);
        }

        private void DrawMonthInfo(Graphics g)
        {
            g.FillRectangle(Brushes.DarkGray, rectMonthInfo);
            DrawMonthLeftBtn(g);
            DrawMonthRightBtn(g);
            // The top bar prints curShowDate's short date, so it shows the selected day as well as
            // the month.
            g.DrawString(curShowDate.ToShortDateString(), Font, Brushes.Black, rectMonthInfo.X + 60, rectMonthInfo.Y + 2);
        }

        private void DrawMonthLeftBtn(Graphics g)
        {
            g.DrawRectangle(Pens.Black, rectMonthLeft);
            g.FillPolygon(Brushes.Green, ptsMonthLeft);
        }
        private void DrawMonthRightBtn(Graphics g)
        {
            g.DrawRectangle(Pens.Black, rectMonthRight);
            g.FillPolygon(Brushes.Green, ptsMonthRight);
        }

        /// <summary>
        /// Rebuilds listBoldDates on each paint: every fetched date that falls within [first, last]
        /// by calendar day is drawn in the bold font at cell start + day - 1 and its day number
        /// recorded, so DrawCurShow can skip it. Dates of other months are ignored.
        /// </summary>
        private void DrawBoldsDate(DateTime first, DateTime last, int start, Graphics g)
        {
            listBoldDates.Clear();
            if (BoldedDates != null && BoldedDates.Length > 0)
            {
                foreach (DateTime dt in BoldedDates)
                {
                    if (dt.Date >= first.Date && dt.Date <= last.Date)
                    {
                        listBoldDates.Add(dt.Day);
                        // With the 1st in cell 10, day 15 goes to cell 24.
                        rectBold = rectsCell[start + dt.Day - 1];
                        g.DrawString(dt.Day + "", newFont, Brushes.Black, rectBold.X + 5, rectBold.Y + 2);
                    }
                }
            }
        }


        private void DrawCurShow(Graphics g)
        {
            // The 1st of the shown month, and its last day as the 1st plus one month minus one
            // day.
            firstDayOfCurShow = curShowDate.AddDays(-curShowDate.Day + 1);
            lastDayOfCurShow = firstDayOfCurShow.AddMonths(1).AddDays(-1);

            int daysInCurShow = DateTime.DaysInMonth(curShowDate.Year, curShowDate.Month);
            string firstDayOfWeek = firstDayOfCurShow.DayOfWeek.ToString();
            string lastDayOfWeek = lastDayOfCurShow.DayOfWeek.ToString();

            // The Sunday-first weekday index of the 1st is its column; earlier columns of row 1
            // show the previous month.
            int indexFirstDayOfWeek = GetIndexOfWeek(firstDayOfWeek);
            int indexLastDayOfWeek = GetIndexOfWeek(lastDayOfWeek);

            // Example: a 31-day month starting on Wednesday gives index 3, so cells 7-9 show the
            // previous month from the Sunday before the 1st, days run in cells 10-40, and cells
            // 41-48 show the next month's 1st to 8th. A month starting on Sunday has no
            // previous-month cells and firstLastIndex is -1.
            if (indexFirstDayOfWeek == 0)
            {
                firstLastIndex = lastLastIndex = -1;
            }
            else
            {
                firstLastIndex = 7;
                lastLastIndex = 7 + indexFirstDayOfWeek - 1;
            }

            firstShowDayOfLastMonth = firstDayOfCurShow.AddDays(-indexFirstDayOfWeek);
            lastShowDayOfLastMonth = firstShowDayOfLastMonth.AddDays(indexFirstDayOfWeek - 1);

            int day = 1;
            // curFirstIndex and curLastIndex bound the shown month's cells and are read by the
            // click handlers. The days always fit: the latest last cell is 7 + 6 + 31 - 1 = 43.
            curFirstIndex = 7 + indexFirstDayOfWeek;
            curLastIndex = curFirstIndex + daysInCurShow - 1;
            firstShowDayOfNextMonth = lastDayOfCurShow.AddDays(1);
            lastShowDayOfNextMonth = lastDayOfCurShow.AddDays(CELLNUM - curLastIndex - 1);
            firstNextIndex = curFirstIndex + 1;
            lastNextIndex = CELLNUM - curLastIndex - 1;

            //
            // 先添加矩形选中区
            rectSel = rectsCell[curFirstIndex + curShowDate.Day - 1];
            // The selected day is filled before any numbers are drawn so its text stays on top.
            g.FillRectangle(Brushes.DarkGreen, rectSel);


            //
            // 画出本月加粗的日期
            DrawBoldsDate(firstDayOfCurShow, lastDayOfCurShow, curFirstIndex, g);

            //
            // 画出本月的日期
            for (int i = 7 + indexFirstDayOfWeek; i < CELLNUM && day <= daysInCurShow; i++, day++)
            {
                // Days already drawn bold are skipped so the two fonts don't print over each
                // other.
                if(!listBoldDates.Contains(day))
                    g.DrawString("" + day, Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
            }

            //
            // 添加上个月的日期
            if (firstLastIndex != -1)
            {
                // Previous-month cells count up from firstShowDayOfLastMonth's day and get a dark
                // gray outline over the black grid line to set them apart.
                day = firstShowDayOfLastMonth.Day;
                for (int i = 7; i < curFirstIndex; i++)
                {
                    g.DrawRectangle(Pens.DarkGray, rectsCell[i]);
                    g.DrawString("" + day, Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
                    day++;
                }
            }

            //
            // 添加下个月的日期
            day = firstShowDayOfNextMonth.Day;
            // Next-month cells always start at day 1 and fill the grid up to cell 48.
            for (int i = curLastIndex + 1; i < CELLNUM; i++)
            {
                g.DrawRectangle(Pens.DarkGray, rectsCell[i]);
                g.DrawString("" + day, Font, Brushes.Black, rectsCell[i].X + 5, rectsCell[i].Y + 2);
                day++;
            }
        }
        #region 日期查看记录
        private void ShowTimeList(Graphics g)
        {
            // isVisible is set by UpdateTheTimeList when records exist and cleared when an item is
            // chosen or GetSelectedDate runs.
            if (isVisible)
            {
                if (timeList != null && timeList.Length > 0)
                {
                    g.DrawRectangle(Pens.DarkGray, rectShowList);
                    for (int i = 0; i < timeList.Length; i++)
                    {
                        g.FillRectangle(Brushes.LightBlue, rectsTimeList[i]);
                        g.DrawString(timeList[i].ToLongTimeString(), Font, Brushes.Black, rectsTimeList[i].Location);
                    }
                }
            }
        }

        private void UpdateTheTimeList()
        {
            // 获取某年某月加粗的日期
            GetBoldDates();
            // GetBoldDates runs first because it copies curShowDate into datetime, the day queried
            // below. The list sits left of the grid at the same top: x = 90 - 80 = 10, y = 20.
            rectShowList.X = SrcPoint.X - rectShowList.Width;
            rectShowList.Y = SrcPoint.Y;
            timeList = PlayerBase.GetAreaDeviceDateRecords(area, device, datetime);
            if (timeList != null && timeList.Length > 0)
            {
                // One row per record time, each CELLHEIGHT apart and inset by 3 pixels; timeList
                // and rectsTimeList stay index-aligned for MouseClickTimeItem.
                rectsTimeList = new Rectangle[timeList.Length];
                for (int i = 0; i < timeList.Length; i++)
                {
                    rectsTimeList[i] = new Rectangle();
                    rectsTimeList[i].X = rectShowList.X;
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

        private void MouseClickTimeItem(Point pt)
        {
            // Only the first hit counts: it records the time, hides the list and repaints. Each
            // miss resets bHasChooseItem, so a click elsewhere while the list is shown drops an
            // earlier choice.
            if (rectsTimeList != null && rectsTimeList.Length > 0 && isVisible)
            {
                for (int i = 0; i < rectsTimeList.Length; i++)
                {
                    if (rectsTimeList[i].Contains(pt))
                    {
                        bHasChooseItem = true;
                        selTimeDate = timeList[i];
                        isVisible = false;

                        Invalidate();
                        return;
                    }
                    bHasChooseItem = false;
                }
            }
        }

        /// <summary>
        /// Writes selDate only when a time was chosen and hides the list either way; the flag stays
        /// set, so a second call returns the same choice.
        /// </summary>
        public bool GetSelectedDate(ref DateTime selDate)
        {
            if (bHasChooseItem)
            {
                selDate = selTimeDate;
            }
            isVisible = false;
            return bHasChooseItem;
        }
        #endregion

        /// <summary>
        /// Maps the English DayOfWeek enum names to Sunday-first columns 0-6, the same values as
        /// (int)DayOfWeek; any other string also gives 0.
        /// </summary>
        private int GetIndexOfWeek(string week)
        {
            int index = 0;
            switch (week)
            {
                case "Monday": index = 1; break;
                case "Tuesday": index = 2; break;
                case "Wednesday": index = 3; break;
                case "Thursday": index = 4; break;
                case "Friday": index = 5; break;
                case "Saturday": index = 6; break;
                case "Sunday": index = 0; break;
            }
            return index;
        }

        private void CheckInvalidGrid(Point pt)
        {
            // A previous-month cell selects firstShowDayOfLastMonth plus (i - 7) days, e.g. cell 8
            // is one day later; the next paint then shows that month.
            for (int i = 7; i < curFirstIndex; i++)
            {
                if (rectsCell[i].Contains(pt))
                {
                    curShowDate = firstShowDayOfLastMonth.AddDays(i - 7);

                    UpdateTheTimeList();

                    Invalidate();
                    break;
                }
            }
            // In the Wednesday example, cell 41 selects the next month's 1st and cell 42 its 2nd.
            for (int i = curLastIndex + 1; i < CELLNUM; i++)
            {
                if (rectsCell[i].Contains(pt))
                {
                    curShowDate = firstShowDayOfNextMonth.AddDays(i - curLastIndex - 1);

                    UpdateTheTimeList();

                    Invalidate();
                    break;
                }
            }
        }

        private void CheckValidGrid(Point pt)
        {
            // Cell i is day i - curFirstIndex + 1; with the 1st in cell 10, cell 24 is the 15th.
            for (int i = curFirstIndex; i <= curLastIndex; i++)
            {
                if (rectsCell[i].Contains(pt))
                {
                    curShowDate = firstDayOfCurShow.AddDays(i - curFirstIndex);
                    // 如果重绘该月，记录列表也要更新数据
                    UpdateTheTimeList();
                    Invalidate();
                    break;
                }
            }
        }
        /// <summary>
        /// 设置当前的日历时间
        /// </summary>
        /// <param name="dt">日期和时间</param>
        public void SetDate(DateTime dt)
        {
            // Only stores the date: no repaint is requested, and the bold dates stay those of the
            // last query until a click or SetDeviceInfo refetches them.
            this.curShowDate = dt;
        }

        /// <summary>
        /// 设置监控区域和设备编号，并更新记录列表
        /// </summary>
        /// <param name="area">监控区域</param>
        /// <param name="device">监控设备</param>
        public void SetDeviceInfo(string area, string device)
        {
            this.area = area;
            this.device = device;
            // Resets to today so the list shows today's records for the new device.
            curShowDate = DateTime.Now;
            UpdateTheTimeList();
            Invalidate();
        }
        /// <summary>
        /// 获取某月有记录的加粗日期
        /// </summary>
        void GetBoldDates()
        {
            // BoldedDates holds the whole query result; DrawBoldsDate filters it to the shown
            // month on each paint.
            datetime = curShowDate;
            BoldedDates = PlayerBase.GetAreaDeviceMonthDates(area, device, datetime);
        }


        #region Field
        const int CELLWIDTH = 30;   // 单元格宽度
        const int CELLHEIGHT = 20;  //  单元格高度
        /// <summary>
        /// CELLNUM equals CELLROW * CELLCOL and is the cell count used by every loop over
        /// rectsCell.
        /// </summary>
        const int CELLNUM = 49;     // 单元格个数
        const int CELLROW = 7;
        const int CELLCOL = 7;
        const int CALENDAR_HEIGHT = 140; // 日期控件高度
        const int WIDTH_OF_SHOWLIST = 80; // 展示记录列表框的宽度

        private string area;
        private string device;
        /// <summary>
        /// Public, but the layout rectangles are computed from it only once, in OnLoad.
        /// </summary>
        public Point SrcPoint;

        /// <summary>
        /// The selected day; its month is the one displayed and its cell gets the green fill.
        /// </summary>
        private DateTime curShowDate = DateTime.Now;
        private DateTime firstDayOfCurShow = DateTime.Now;
        private DateTime lastDayOfCurShow = DateTime.Now;
        private DateTime firstShowDayOfLastMonth = DateTime.Now;
        private DateTime lastShowDayOfLastMonth = DateTime.Now;
        private DateTime firstShowDayOfNextMonth = DateTime.Now;
        private DateTime lastShowDayOfNextMonth = DateTime.Now;
        private Rectangle rectShowList = new Rectangle();
        private string[] weekinfo = new string[] { "日", "一", "二", "三", "四", "五", "六" };

        /// <summary>
        /// Bold font for days with records; Dispose in the designer file releases it.
        /// </summary>
        private Font newFont = new Font("宋体", 9, FontStyle.Bold);
        
        private bool isVisible = false;
        private DateTime selTimeDate = new DateTime();
        /// <summary>
        /// The last record time picked from the list, held until GetSelectedDate reads it.
        /// </summary>
        private bool bHasChooseItem = false;

        private Rectangle rectBold = new Rectangle();
        // 逻辑
        DateTime datetime = DateTime.Now;
        #endregion
        #region Rectangle
        private Rectangle[] rectsCell;  // 7行 7列区域
        private Rectangle rectMonthInfo;
        private Rectangle rectCurInfo;
        private Rectangle rectMonthLeft;
        private Rectangle rectMonthRight;
        private Point ptMonthLeftRT;
        private Point ptMonthLeftRB;
        private Point ptMonthLeftLM;
        private Point ptMonthRightLT;
        private Point ptMonthRightLB;
        private Point ptMonthRightRM;
        private Point[] ptsMonthLeft;
        private Point[] ptsMonthRight;
        private Rectangle rectSel;

        private int curFirstIndex;
        private int curLastIndex;
        #endregion
        #region 有记录的日期
        private DateTime[] BoldedDates;
        /// <summary>
        /// Day numbers drawn bold during the last paint.
        /// </summary>
        private List<int> listBoldDates;
        #endregion
        #region 逻辑
        /// <summary>
        /// firstLastIndex and lastLastIndex are -1 when the shown month starts on Sunday.
        /// </summary>
        int firstLastIndex;
        int lastLastIndex;
        int firstNextIndex;
        int lastNextIndex;
        #endregion

        #region 记录列表
        private DateTime[] timeList;
        private Rectangle[] rectsTimeList;
        #endregion
    }
}
