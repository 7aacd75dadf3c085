/*
 * Draws a floating video window over the parent FormMap, with a title bar and a bottom bar painted
 * on top of the video in OnVideoPaint. The title bar holds the device name and the auto-hide and
 * close buttons; the bottom bar holds cruise, snap, record, analyze and speed controls.
 * InitFuctionInfo recomputes every button rectangle from the current size, and the mouse handlers
 * hit-test those same rectangles, so layout must run before clicks are judged. Dragging the title
 * bar moves an outline on the parent within a radius of the device's map point, and dragging over
 * the video pans or tilts the camera at nSpeed. While the camera moves, the tAngle timer polls the
 * angles, and the Receive handlers clear the polling flags once a reported angle stops changing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ForestFirePreventionGeography;
using IVideo;
using Video;


namespace ForestFirePreventionGeography
{
    public partial class VideoControl : VideoBase 
    {
        //部件分类：标题栏，底栏，视频区
        #region  视频控件主体

        internal sealed class Header
        {
            /// <summary>
            /// Title bar area in control coordinates; InitFuctionInfo sets it to the full width and
            /// one eighth of the height, leaving its location at the origin.
            /// </summary>
            public Rectangle rectHead;
            /// <summary>
            /// Whether the bar is painted; VideoControl_MouseMove re-evaluates it on each move from
            /// the cursor position and the IsAutoHide setting.
            /// </summary>
            public bool IsVisible { get; set; }
            public Header()
            {
                rectHead = new Rectangle();
                IsVisible = false;
            }
        }

        /// <summary>
        /// Holds the bottom menu bar's rectangle and visibility, mirroring Header; its IsVisible
        /// starts false here and the VideoControl constructor sets it true.
        /// </summary>
        internal sealed class Function
        {
            public Rectangle rectBottom;
            public bool IsVisible { get; set; }

            public Function()
            {
                rectBottom = new Rectangle();
            }
        }

        /// <summary>
        /// Delegate types matching the angle event handlers, used to re-invoke them on the
        /// control's UI thread when an event arrives from another thread.
        /// </summary>
        private delegate void HorizonCallback(object sender, IVideo.HorizonEventArgs e);
        private delegate void VerticalCallback(object sender, IVideo.VerticalEventArgs e);

        /// <summary>
        /// Size captured at load; SetWndSize scales from it, so repeated zoom calls do not
        /// compound.
        /// </summary>
        private Rectangle rectSrcClient = new Rectangle();//原始大小
        private Rectangle rectClose = new Rectangle();
        private Rectangle rectHideBtn = new Rectangle();
        private Rectangle rectHideBtn_Bottom = new Rectangle();
        private Rectangle rectCruiseBtn = new Rectangle();
        private Rectangle rectAnalyzeBtn = new Rectangle();
        private Rectangle rectRecordBtn = new Rectangle();
        private Rectangle rectSnapBtn = new Rectangle();
        /// <summary>
        /// Whole speed strip, three eighths of the bottom bar; DrawSpeedFuction splits it into
        /// decrement, value and increment thirds.
        /// </summary>
        private Rectangle rectSpeedControl = new Rectangle();//速度
        /// <summary>
        /// Hit areas for the speed plus and minus keys, copied from the last paint so SpeedOn tests
        /// against what is on screen.
        /// </summary>
        private Rectangle rectIncreNum = new Rectangle();
        private Rectangle rectDecNum = new Rectangle();
        /// <summary>
        /// True between MouseDown and MouseUp; outside the bars it decides whether moving the mouse
        /// drives the camera or stops it.
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// False while a drag is driving the camera and set back true on MouseUp; the angle
        /// handlers then send PTZStop when the camera still reports motion.
        /// </summary>
        private bool isStop = true;
        /// <summary>
        /// Last mouse position during a title drag, so each move adds only the change since the
        /// previous event.
        /// </summary>
        private Point curMouse = new Point();
        /// <summary>
        /// Outline of the window being dragged: starts at the control's bounds on MouseDown, is
        /// moved during the drag, drawn on the parent, and becomes the new Location on MouseUp.
        /// </summary>
        private Rectangle rectVideo = new Rectangle();
        private FormMap frmParent;
        private float oldTimes = 0f;
        private Header header;
        private Function function;
        /// <summary>
        /// Pan and tilt speed sent with each move command, kept between 1 and 7 by SpeedOn.
        /// </summary>
        private byte nSpeed = 5;
        private bool IsAutoHide_Bottom { get; set; }//是否自动隐藏
        private bool IsAutoHide { get; set; }//是否自动隐藏
        /// <summary>
        /// Set when the mouse goes down inside the title bar; switches MouseMove into dragging mode
        /// and makes the parent draw the outline.
        /// </summary>
        private bool isChooseHeader = false;
        /// <summary>
        /// Point where the mouse went down; camera direction is taken from the offset between it
        /// and the current cursor.
        /// </summary>
        private Point GestureDown;
        /// <summary>
        /// True only when the most recent mouse press hit the snap button, so the snap status text
        /// lasts until the next press.
        /// </summary>
        private bool isSnap = false;
        /// <summary>
        /// Size recorded at load, used by SetVideoInfo as the unzoomed size.
        /// </summary>
        public int nOldWidth = 0;
        public int nOldHeight = 0;
        /// <summary>
        /// Last horizontal and vertical angles reported by the camera; a report equal to the stored
        /// value is taken as the end of movement on that axis.
        /// </summary>
        public short nUDHorizon = 0;
        public short nUDVertical = 0;
        /// <summary>
        /// Whether the timer should keep requesting the horizontal or vertical angle; set when a
        /// pan or tilt starts and cleared by the receive handlers.
        /// </summary>
        private bool isGetHorizon = false;
        private bool isGetVertical = false;

        /// <summary>
        /// Double-buffered user painting keeps the overlaid bars from flickering; the constructor
        /// then builds both bars as visible and hooks the control into the map form.
        /// </summary>
        public VideoControl(FormMap frm)
        {

            //下面的风格是必须的
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            this.IsAutoHide = false;
            this.IsAutoHide_Bottom = false;

            InitializeComponent();
            header = new Header();
            this.header.IsVisible = true;
            function = new Function();
            this.function.IsVisible = true;
            this.oldTimes = 0f;
            frmParent = frm;
            // The control is a child of the map form, so its Location is in the form's client
            // coordinates.
            this.Parent = frm;
            this.nSpeed = 5;
            this.Visible = true;
            this.GestureDown = new Point();
            this.Width = this.Height = 150;
            // Painting on the form draws the drag outline, and each mouse move on the form shifts
            // this window by the form's current OffPoint.
            frmParent.Paint += new PaintEventHandler(frmParent_Paint);
            frmParent.MouseMove += new MouseEventHandler(frmParent_MouseMove);
        }

        /// <summary>
        /// 主窗体拖动事件
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        private void frmParent_MouseMove(object sender, MouseEventArgs e)
        {
            this.MovePosition(frmParent.OffPoint.X, frmParent.OffPoint.Y);
        }


        /// <summary>
        /// 拖动标题栏时在主窗体上绘制窗口边框
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        private void frmParent_Paint(object sender, PaintEventArgs e)
        {
            // Outline appears only during a title-bar drag; the control itself stays put until
            // MouseUp, so this rectangle is the only feedback of the new position.
            if (this.isChooseHeader)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawRectangle(Pens.Black, this.rectVideo);
            }
        }


        /// <summary>
        /// 重绘事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVideoPaint(IVideo.VideoPaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // InitFuctionInfo runs before drawing because the Draw*Btn methods inset the stored
            // button rectangles in place; rebuilding them on each paint keeps the insets from
            // piling up.
            if (this.header.IsVisible)
            {
                //绘制标题栏
                this.InitFuctionInfo();
                this.DrawHeader(g);//绘制标题栏
                this.DrawCloseBtn(g, this.rectClose);//绘制关闭按钮
                this.DrawAutoHiddenBtn(g, this.rectHideBtn);//自动隐藏按钮
                this.DrawDeviceInfo(g);//设备信息
            }
            // Bottom bar layout is rebuilt here too, so fresh rectangles exist even when the title
            // bar is hidden; the status text is drawn last at the title bar's height whether or
            // not that bar is shown.
            if (this.function.IsVisible)
            {
                //绘制底部菜单栏
                this.InitFuctionInfo();
                this.DrawBottom(g);//绘制底部菜单栏
                this.DrawAutoHiddenBtn_Bottom(g, this.rectHideBtn_Bottom);//自动隐藏按钮
                this.DrawCruiseBtn(g);//绘制巡航按钮
                this.DrawAnalyzeBtn(g);//绘制分析按钮
                this.DrawRecordBtn(g);//绘制录像按钮
                this.DrawSnapBtn(g);//绘制抓拍按钮
                this.DrawSpeedFuction(g);//绘制速度功能
                this.DrawFunctionState(g);//绘制部分功能的状态，如：录像中，巡航中， 分析中 抓拍中
            }
            base.OnVideoPaint(e);
        }
        #endregion


        #region //界面绘制
        /// <summary>
        /// 初始化功能块
        /// </summary>
        private void InitFuctionInfo()
        {
            // Lays both bars out in eighths of the current width. Example at 150 x 150: bars are
            // 18 high, slots are 18 wide, the close button starts at x = 131 and the hide button
            // at x = 112.
            this.header.rectHead.Width = Width;
            this.header.rectHead.Height = Height / 8;
            int ReWith = header.rectHead.Width;//子功能块宽
            int ReHeight = this.header.rectHead.Height;//子功能块高
            rectClose.Location = new Point(ReWith * 7 / 8, 0);//关闭按钮
            rectClose.Size = new Size(ReWith / 8, ReHeight);
            rectHideBtn.Location = new Point(ReWith * 6 / 8, 0);//自动隐藏按钮
            rectHideBtn.Size = new Size(ReWith / 8, ReHeight);

            // Bottom bar order from left: cruise, snap, record, analyze, a three-eighths speed
            // strip, then the hide button. At 150 x 150 the bar starts at y = 132 and the speed
            // strip spans x = 75 to 131.
            this.function.rectBottom.Width = Width;
            this.function.rectBottom.Height = Height / 8;
            Point ptRight = new Point(0, 0);
            ptRight.Y = this.Height - this.function.rectBottom.Height;
            this.function.rectBottom.Location = ptRight;
            ReWith = this.function.rectBottom.Width;//第二功能块宽
            ReHeight = this.function.rectBottom.Height;//第二功能快高
            rectHideBtn_Bottom.Location = new Point(ReWith * 7 / 8, ptRight.Y);//自动隐藏按钮
            rectHideBtn_Bottom.Size = new Size(ReWith / 8, ReHeight);
            rectCruiseBtn.Location = new Point(0, ptRight.Y);//巡航按钮
            rectCruiseBtn.Size = new Size(ReWith / 8, ReHeight);
            rectSnapBtn.Location = new Point(ReWith / 8, ptRight.Y);//抓拍按钮
            rectSnapBtn.Size = new Size(ReWith / 8, ReHeight);
            rectRecordBtn.Location = new Point(ReWith * 2 / 8, ptRight.Y);//录像按钮
            rectRecordBtn.Size = new Size(ReWith / 8, ReHeight);
            rectAnalyzeBtn.Location = new Point(ReWith * 3 / 8, ptRight.Y);//分析按钮
            rectAnalyzeBtn.Size = new Size(ReWith / 8, ReHeight);
            rectSpeedControl.Location = new Point(ReWith * 4 / 8, ptRight.Y);//速度控制
            rectSpeedControl.Size = new Size(ReWith * 3 / 8, ReHeight);
        }

        /// <summary>
        /// 绘制关闭按钮
        /// </summary>
        /// <param name="g"></param>
        private void DrawCloseBtn(Graphics g, Rectangle rect)
        {
            // Rectangle is a struct, so this inset changes only the local copy and rectClose keeps
            // its full size for hit-testing.
            rect.Inflate(-2, -2);
            Point pt0 = rect.Location;//left-up
            Point pt1 = new Point(rect.Right, rect.Bottom);//right-down
            Point pt2 = new Point(pt0.X, pt1.Y);//left-down
            Point pt3 = new Point(pt1.X, pt0.Y);//right-up
            //矩形边框
            g.DrawRectangle(Pens.Black, rect);
            //关闭按钮
            g.DrawLine(Pens.Black, pt0, pt1);//turn right 从左上角到右下角
            g.DrawLine(Pens.Black, pt2, pt3);//turn left 从左下角到右上角
        }


        /// <summary>
        /// 绘制自动隐藏按钮
        /// </summary>
        /// <param name="g"></param>
        private void DrawAutoHiddenBtn(Graphics g, Rectangle rect)
        {
            // Inner mark is half the inset size and centred: an inset of 20 x 14 gives a 10 x 7
            // mark offset by 5 and 3.
            rect.Inflate(-2, -2);
            Rectangle rectInner = new Rectangle();
            rectInner.Size = new Size(rect.Size.Width / 2, rect.Size.Height / 2);
            rectInner.Location = new Point(rect.Location.X + rect.Size.Width / 4, rect.Location.Y + rect.Size.Height / 4);

            //矩形边框
            g.DrawRectangle(Pens.Black, new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1));

            //小按钮
            if (IsAutoHide)
            {
                // Green circle when the bar auto-hides, blue square when it stays pinned.
                g.FillEllipse(Brushes.Green, rectInner);//自动隐藏
            }
            else
            {
                g.FillRectangle(Brushes.Blue, rectInner);//固定显示
            }
        }

        /// <summary>
        /// 绘制自动隐藏按钮
        /// </summary>
        /// <param name="g"></param>
        private void DrawAutoHiddenBtn_Bottom(Graphics g, Rectangle rect)
        {
            // Same drawing as DrawAutoHiddenBtn, but the state shown is IsAutoHide_Bottom.
            rect.Inflate(-2, -2);
            Rectangle rectInner = new Rectangle();
            rectInner.Size = new Size(rect.Size.Width / 2, rect.Size.Height / 2);
            rectInner.Location = new Point(rect.Location.X + rect.Size.Width / 4, rect.Location.Y + rect.Size.Height / 4);

            //矩形边框
            g.DrawRectangle(Pens.Black, new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1));

            //小按钮
            if (IsAutoHide_Bottom)
            {
                g.FillEllipse(Brushes.Green, rectInner);//自动隐藏
            }
            else
            {
                g.FillRectangle(Brushes.Blue, rectInner);//固定显示
            }
        }


        /// <summary>
        /// 绘制设备的基本信息
        /// </summary>
        /// <param name="g"></param>
        private void DrawDeviceInfo(Graphics g)
        {
            // Font size scales with the map form's Times: 6 points at Times 0, 12 at Times 1; it
            // is disposed right after drawing.
            Font ft = new Font("宋体", 6 * (frmParent.Times + 1f), FontStyle.Regular);
            // Text starts a quarter of the bar height below the title bar's top.
            g.DrawString(AreaName + " " + DeviceName, ft, Brushes.Black, header.rectHead.Location.X
                , header.rectHead.Y + header.rectHead.Height / 4);
            ft.Dispose();
        }
        /// <summary>
        /// 绘制标题
        /// </summary>
        /// <param name="e"></param>
        private void DrawHeader(Graphics g)
        {
            g.FillRectangle(Brushes.DarkGray, this.header.rectHead);
        }

        /// <summary>
        /// 绘制功能菜单栏
        /// </summary>
        /// <param name="e"></param>
        private void DrawBottom(Graphics g)
        {
            g.FillRectangle(Brushes.DarkGray, this.function.rectBottom);
        }
        /// <summary>
        /// 绘制巡航按钮
        /// </summary>
        /// <param name="e"></param>
        private void DrawCruiseBtn(Graphics g)
        {
            // Unlike the close button, this insets the field itself, so after a paint CruiseTick
            // hit-tests the inset rectangle; InitFuctionInfo restores the full size before the
            // next paint.
            this.rectCruiseBtn.Inflate(-2, -2);
            g.DrawRectangle(Pens.Black, this.rectCruiseBtn);
            // Button letters use 10 points times (Times + 1), the same scale as the speed value.
            Font ft = new Font("Arial Black", 10*(frmParent.Times+1f), FontStyle.Regular);
            g.DrawString("C", ft, Brushes.Black, rectCruiseBtn.Location);
            ft.Dispose();
        }
        /// <summary>
        /// 绘制分析按钮
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rectAnalyzeBtn"></param>
        private void DrawAnalyzeBtn(Graphics g)
        {
            // Same pattern as the cruise button: field inset in place, letter drawn at its
            // top-left corner.
            this.rectAnalyzeBtn.Inflate(-2, -2);
            g.DrawRectangle(Pens.Black, rectAnalyzeBtn);
            Font ft = new Font("Arial Black", 10 * (frmParent.Times + 1f), FontStyle.Regular);
            g.DrawString("A", ft, Brushes.Black, rectAnalyzeBtn.Location);
            ft.Dispose();
        }
        /// <summary>
        /// 绘制录像按钮
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rectRecord"></param>
        private void DrawRecordBtn(Graphics g)
        {
            this.rectRecordBtn.Inflate(-2, -2);
            g.DrawRectangle(Pens.Black, rectRecordBtn);
            Font ft = new Font("Arial Black", 10 * (frmParent.Times + 1f), FontStyle.Regular);
            g.DrawString("R", ft, Brushes.Black, rectRecordBtn.Location);
            ft.Dispose();

        }
        /// <summary>
        /// 绘制抓拍按钮
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rectSnap"></param>
        private void DrawSnapBtn(Graphics g)
        {
            this.rectSnapBtn.Inflate(-2, -2);
            g.DrawRectangle(Pens.Black, rectSnapBtn);
            Font ft = new Font("Arial Black", 10 * (frmParent.Times + 1f), FontStyle.Regular);
            g.DrawString("S", ft, Brushes.Black, rectSnapBtn.Location);
            ft.Dispose();
        }

        /// <summary>
        /// 速度控制功能
        /// </summary>
        /// <param name="g"></param>
        private void DrawSpeedFuction(Graphics g)
        {
            // Splits the inset strip into three equal cells. Example: a 56 x 18 strip insets to 52
            // x 14, so each cell is 17 wide at offsets 0, 17 and 34, leaving one pixel of the
            // strip uncovered at the right.
            this.rectSpeedControl.Inflate(-2, -2);
            int num = rectSpeedControl.Width / 3;
            int uHeight = rectSpeedControl.Height;
            Size sz = new Size(num, uHeight);
            Rectangle rectSpeedIncre = new Rectangle();
            Rectangle rectSpeedDecre = new Rectangle();
            Rectangle rectSpeedNum = new Rectangle();

            rectSpeedDecre.Location = rectSpeedControl.Location;
            rectSpeedNum.Location = new Point(rectSpeedControl.X + num, rectSpeedControl.Y);
            rectSpeedIncre.Location = new Point(rectSpeedControl.X + 2 * num, rectSpeedControl.Y);
            rectSpeedIncre.Size = sz;
            rectSpeedNum.Size = sz;
            rectSpeedDecre.Size = sz;

            // Stores the key cells for SpeedOn, so clicks are judged against the layout from the
            // last paint.
            this.rectDecNum = rectSpeedDecre;
            this.rectIncreNum = rectSpeedIncre;

            this.DrawSpeedIncre(g, rectSpeedIncre);
            this.DrawSpeedNum(g, rectSpeedNum);
            this.DrawSpeedDecre(g, rectSpeedDecre);
            g.DrawRectangle(Pens.Black, rectSpeedControl);
        }

        /// <summary>
        /// 绘制速度增加功能键
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawSpeedIncre(Graphics g, Rectangle rect)
        {
            // Plus sign: a horizontal and a vertical stroke, each covering the middle half of the
            // cell.
            Point pt0 = rect.Location;
            Point pt1 = rect.Location;
            Point pt2 = rect.Location;
            Point pt3 = rect.Location;

            pt0.Offset(rect.Width / 4, rect.Height / 2);
            pt1.Offset(3 * rect.Width / 4, rect.Height / 2);
            pt2.Offset(rect.Width / 2, rect.Height / 4);
            pt3.Offset(rect.Width / 2, 3 * rect.Height / 4);
            g.DrawLine(Pens.Black, pt2, pt3);
            g.DrawLine(Pens.Black, pt0, pt1);
        }
        /// <summary>
        /// 绘制速度减少功能键
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawSpeedDecre(Graphics g, Rectangle rect)
        {
            // Minus sign: only the horizontal stroke of the plus.
            Point pt0 = rect.Location;
            Point pt1 = rect.Location;
            pt0.Offset(rect.Width / 4, rect.Height / 2);
            pt1.Offset(3 * rect.Width / 4, rect.Height / 2);
            g.DrawLine(Pens.Black, pt0, pt1);
        }

        /// <summary>
        /// 绘制速度值
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawSpeedNum(Graphics g, Rectangle rect)
        {
            Point pt = rect.Location;
            pt.Offset(rect.Width / 8, 0);
            Font ft = new Font("Arial Black", 10 * (frmParent.Times + 1f), FontStyle.Regular);
            // Value is drawn an eighth of the cell width from its left edge, before the cell's own
            // inset border.
            g.DrawString(nSpeed + "", ft, Brushes.Black, pt);
            ft.Dispose();
            rect.Inflate(-2, -2);
            g.DrawRectangle(Pens.Black, rect);
        }

        /// <summary>
        /// 按键响应
        /// </summary>
        /// <param name="pt"></param>
        private void SpeedOn(Point pt)
        {
            // Clamps nSpeed to 1..7. Example: at 7 a plus click gives 8, which is not below 7, so
            // it returns to 7; at 1 a minus click gives 0, which is not above 1, so it returns to
            // 1.
            byte nMax = 7, nMin = 1;
            // Only one key acts per click; a point outside both cells leaves the speed unchanged.
            if (this.rectIncreNum.Contains(pt))
            {
                nSpeed++;
                if (!(nSpeed < nMax))
                    nSpeed = nMax;
            }
            else if (this.rectDecNum.Contains(pt))
            {
                nSpeed--;
                if (!(nSpeed > nMin))
                    nSpeed = nMin;
            }
        }

        /// <summary>
        /// 绘制视频窗口的状态
        /// </summary>
        /// <param name="g"></param>
        private void DrawFunctionState(Graphics g)
        {
            // Only one status line is drawn, chosen in order: cruising, recording, analyzing, then
            // snap, else the normal-state text, all placed at the title bar's height from the top.
            Font ft = new Font("宋体", 6f * (frmParent.Times + 1f), FontStyle.Regular);
            if (IsCruising)
            {
                g.DrawString("正在巡航.....", ft, Brushes.Black, 0, header.rectHead.Height);
            }
            else if (IsRecording)
            {
                g.DrawString("正在录制.....", ft, Brushes.Black, 0, header.rectHead.Height);
            }
            else if (IsAnalyzing)
            {
                g.DrawString("正在识别.....", ft, Brushes.Black, 0, header.rectHead.Height);
            }
            else if (isSnap)
            {
                g.DrawString("抓拍成功！", ft, Brushes.Black, 0, header.rectHead.Height);
            }
            else
            {
                g.DrawString("正常状态", ft, Brushes.Black, 0, header.rectHead.Height);
            }
            ft.Dispose();
        }

        #endregion
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoControl_Load(object sender, EventArgs e)
        {
            // Records the designed size and position as the base for later scaling.
            rectSrcClient.Location = this.Location;
            rectSrcClient.Size = this.Size;
            // Timer ticks every 200 ms while the camera angle is being polled.
            this.tAngle.Interval = 200;
            this.nOldHeight = this.Size.Height;
            this.nOldWidth = this.Size.Width;
            
            this.InitFuctionInfo();

            // Control ends load hidden, overriding the constructor's Visible = true.
            this.Visible = false;
        }
        /// <summary>
        /// 添加鼠标单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Close, hide and speed keys react on a full click, while the function buttons react
            // earlier on MouseDown through FunctionBtnTick.
            Point pt = e.Location;
            //如果正在巡航，就停止，如果正在分析，停止。如果正在录制，停止
            if (rectClose.Contains(pt))
            {
                // Running analysis, recording and cruise are stopped before the video is closed
                // and the encoder logged out, in that order.
                if (this.IsAnalyzing)
                    StopAnalyze();
                if (this.IsRecording)
                    StopRecord();
                if (this.IsCruising)
                    StopCruise();
                this.CloseVideo();
                this.LogoutEncoder();
                this.Visible = false;

             }
            // Each hide button flips its bar between auto-hide and pinned; the new mark shows on
            // the next paint and the bar's visibility follows on the next mouse move.
            if (rectHideBtn.Contains(pt))
            {
                if (IsAutoHide)
                {
                    IsAutoHide = false;
                }
                else
                {
                    IsAutoHide = true;
                }
            }
            if (rectHideBtn_Bottom.Contains(pt))
            {
                if (IsAutoHide_Bottom)
                {
                    IsAutoHide_Bottom = false;
                }
                else
                {
                    IsAutoHide_Bottom = true;
                }
            }
            // Runs on every click; it does nothing unless the point is in a speed key.
            SpeedOn(pt);
        }


        /// <summary>
        /// 按键响应
        /// </summary>
        /// <param name="pt"></param>
        private void FunctionBtnTick(Point pt)
        {
            // 巡航
            CruiseTick(pt);
            // 识别
            AnalyzeTick(pt);
            // 抓拍
            SnapTick(pt);
            // 录像
            RecordTick(pt);    
        }

        /// <summary>
        /// Each toggle tests the button rectangle as inset by the last paint and starts or stops
        /// the feature based on its current state.
        /// </summary>
        private void CruiseTick(Point pt)
        {
            if (rectCruiseBtn.Contains(pt))
            {
                if (this.IsCruising)
                    StopCruise();
                else
                    StartCruise();
            }
        }

        private void AnalyzeTick(Point pt)
        {
            if (rectAnalyzeBtn.Contains(pt))
            {
                if (this.IsAnalyzing)
                    StopAnalyze();
                else
                    StartAnalyze();
            }
        }

        private void RecordTick(Point pt)
        {
            if (rectRecordBtn.Contains(pt))
            {
                if (this.IsRecording)
                    this.StopRecord();
                else
                    this.StartRecord();
            }
        }

        /// <summary>
        /// Snap is a one-shot action rather than a toggle: the flag records whether this press hit
        /// the button, and any other press clears it.
        /// </summary>
        private void SnapTick(Point pt)
        {
            if (rectSnapBtn.Contains(pt))
            {
                this.SnapVideo();
                this.isSnap = true;
            }
            else
                isSnap = false;
        }

        /// <summary>
        /// 获取移动方向：0 向右，1 向上，2 向左，3 向下
        /// </summary>
        /// <param name="hor"></param>
        /// <param name="vec"></param>
        /// <returns></returns>
        private int GetMoveDirection(int hor, int vec)
        {
            // Classifies a drag offset into 0 right, 1 up, 2 left, 3 down. Horizontal wins unless
            // the vertical offset exceeds √2 times the horizontal one. Example: (10, -20) gives 20
            // > 14.1 with negative vertical, so 1; (10, 5) gives 0. With hor = 0 any nonzero vec
            // goes vertical, and (0, 0) yields 2.
            int n = 0;
            int horAbs = Math.Abs(hor);
            int vecAbs = Math.Abs(vec);
            double j = 0;
            if (hor > 0)
            {
                j = Math.Sqrt(2) * horAbs;
                if (vecAbs <= j)
                    n = 0;
                else if (vec < 0)
                    n = 1;
                else
                    n = 3;
            }
            else
            {
                j = Math.Sqrt(2) * horAbs;
                if (vecAbs <= j)
                    n = 2;
                else if (vec < 0)
                    n = 1;
                else
                    n = 3;
            }
            return n;
        }

        /// <summary>
        /// 更新视频画面
        /// </summary>
        private void UpdateVideoFrame()
        {
            // Invalidating the parent repaints the map form, which redraws the drag outline in
            // frmParent_Paint.
            this.Parent.Invalidate();
        }

        private void VideoControl_MouseMove(object sender, MouseEventArgs e)
        {
            int rtnValue = 0;//控制坐标
            int deltaX = 0;//x方向标度
            int deltaY = 0;//y方向标度
            // A bar under the cursor is shown; away from the cursor it is hidden only when its
            // auto-hide is on.
            if (this.header.rectHead.Contains(e.Location))
            {
                this.header.IsVisible = true;
            }
            else
            {
                if (IsAutoHide)
                    this.header.IsVisible = false;
                else
                    this.header.IsVisible = true;
            }

            if (this.function.rectBottom.Contains(e.Location))
            {
                this.function.IsVisible = true;
            }
            else
            {
                if (IsAutoHide_Bottom)
                    this.function.IsVisible = false;
                else
                    this.function.IsVisible = true;
            }

            if (this.isChooseHeader)
            {
                // Drag limit: the window centre may move at most 15 times directionR from the
                // device's map point. Squared distances are compared, so no square root is needed.
                // A move that would cross the limit is dropped whole, while curMouse still
                // advances.
                int directionR = (int)(High * 3 * frmParent.Times / frmParent.MapScale);
                int offLimit = 15* directionR;
                int offsetX = e.Location.X - curMouse.X;
                int offsetY = e.Location.Y - curMouse.Y;
                if (this.GetSqure(rectVideo.X + (this.Width / 2) + offsetX - GetSrcPos().X)
                    + this.GetSqure(rectVideo.Y + (this.Height/2) + offsetY - GetSrcPos().Y) <= GetSqure(offLimit))
                {
                    rectVideo.X += offsetX;
                    rectVideo.Y += offsetY;
                }
                curMouse = e.Location;
                UpdateVideoFrame();
            }

            else if (!this.header.rectHead.Contains(e.Location)
                && !this.function.rectBottom.Contains(e.Location))
            {
                // Outside both bars, a held button sends a move command toward the drag direction
                // at nSpeed on each mouse move and starts the polling timer; a released button
                // stops the camera and shows the no-move cursor.
                if (isMouseDown)//开始检测鼠标所在方位
                {
                    deltaX = e.X - this.GestureDown.X;
                    deltaY = e.Y - this.GestureDown.Y;
                    // Offset is measured from the press point rather than the previous move, so
                    // direction follows the overall drag.
                    rtnValue = GetMoveDirection(deltaX, deltaY);
                    switch (rtnValue)
                    {
                        //向右移动
                        case 0:
                            {
                                this.Cursor = Cursors.PanEast;
                                PanRight(nSpeed);
                                this.isStop = false;
                                // Only the flag for the driven axis is set; the receive handlers
                                // clear it when that angle stops changing.
                                isGetHorizon = true;
                                tAngle.Start();                              
                            }
                            break;
                        //向上移动
                        case 1:
                            {
                                this.Cursor = Cursors.PanNorth;
                                TiltUp(nSpeed);
                                this.isStop = false;
                                isGetVertical = true;
                                tAngle.Start();
                                break;
                            }
                        //向左移动
                        case 2:
                            {
                                this.Cursor = Cursors.PanWest;
                                PanLeft(nSpeed);
                                this.isStop = false;
                                isGetHorizon = true;
                                tAngle.Start();
                            }
                            break;
                        //向下移动
                        case 3:
                            {
                                this.Cursor = Cursors.PanSouth;
                                TiltDown(nSpeed);
                                this.isStop = false;
                                isGetVertical = true;
                                tAngle.Start();
                            }
                            break;
                    }
                }
                else
                {
                    PTZStop();
                    tAngle.Stop();
                    this.Cursor = Cursors.NoMove2D;
                }
            }
            else
            {
                // Over either bar the camera is stopped and the normal cursor restored.
                this.Cursor = Cursors.Default;
                PTZStop();
                tAngle.Stop();
            }
        }


        /// <summary>
        /// 获取像素的平方
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        private int GetSqure(int n)
        {
            // Sign is dropped first; the square is the same either way, so this returns n * n,
            // e.g. -7 gives 49.
            if (n < 0)
            {
                n = n*(-1);
            }
            return n*n;
        }
        private void VideoControl_MouseDown(object sender, MouseEventArgs e)
        {
            // A press in the title bar starts a window drag instead of camera control.
            if (this.header.rectHead.Contains(e.Location))
                this.isChooseHeader = true;
            isMouseDown = true;
            // Outline starts at the control's current bounds in the parent's coordinates.
            rectVideo.Location = this.Location;
            rectVideo.Size = this.Size;
            curMouse = e.Location;
            // Function buttons act on press, before the gesture origin is stored.
            FunctionBtnTick(curMouse);
            this.GestureDown = e.Location;
        }
        private void VideoControl_MouseUp(object sender, MouseEventArgs e)
        {
            curMouse = e.Location;
            // Commits a drag by moving the control to the outline position and repainting the form
            // to erase the outline; for a press that was not a title drag, rectVideo still holds
            // the bounds from MouseDown.
            if (isMouseDown)
            {
                this.Location = rectVideo.Location;
                rectVideo.Location = this.Location;
                isMouseDown = false;
                frmParent.Invalidate();
            }
            isMouseDown = false;
            // Any release stops the camera and the polling and marks the drag as finished.
            PTZStop();
            tAngle.Stop();
            isStop = true;
            this.isChooseHeader = false;
        }


        private Point GetSrcPos()
        {
            // Device's Longitude and Latitude, converted to integers, are mapped by the form to a
            // client point; both the drag limit and the window placement are measured from it.
            return frmParent.MapToClient(new Point(Convert.ToInt32(Longitude), Convert.ToInt32(Latitude)));
        }





        private void VideoControl_ReceiveHorizon(object sender, IVideo.HorizonEventArgs e)
        {
            // Angle reports may arrive off the UI thread; the handler then re-runs itself on the
            // control's thread through Invoke, which waits until that call completes.
            if (this.InvokeRequired)
            {
                HorizonCallback hc = new HorizonCallback(VideoControl_ReceiveHorizon);
                object[] args = { sender,  e };
                this.Invoke(hc, args);
            }
            else
            {
                // Unchanged angle means the camera has stopped on this axis, so polling for it
                // ends. A changed angle after MouseUp, with isStop true, sends another PTZStop.
                // The new value is stored in either case.
                if(this.nUDHorizon == e.Horizon)
                    isGetHorizon = false;
                else if (this.isStop)
                     this.PTZStop();
                this.nUDHorizon = e.Horizon;
            }

        }

        private void VideoControl_ReceiveVertical(object sender, IVideo.VerticalEventArgs e)
        {
            if (this.InvokeRequired)
            {
                VerticalCallback vc = new VerticalCallback(VideoControl_ReceiveVertical);
                object[] args = { sender, e };
                this.Invoke(vc, args);
            }
            else
            {
                // Same rule as the horizontal handler, applied to the vertical angle.
                if(this.nUDVertical == e.Vertical)
                    isGetVertical = false;
                else if(this.isStop)
                    this.PTZStop();
                this.nUDVertical = e.Vertical;
            }
        }

        private void tAngle_Tick(object sender, EventArgs e)
        {
            // Each tick requests the angles still flagged; once both flags are clear the camera is
            // told to stop and the timer ends.
            if (this.isGetHorizon)
                this.AsyncGetHorizon();
            if (this.isGetVertical)
                this.AsyncGetVertical();
            if (!this.isGetHorizon && !this.isGetVertical)
            {
                this.PTZStop();
                this.tAngle.Stop();
            }
        }

        /// <summary>
        /// Base implementation is not called, so wheel input is not passed on.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
        }

        /// <summary>
        /// 移动窗口的位置
        /// </summary>
        /// <param name="offX"></param>
        /// <param name="offY"></param>
        public void MovePosition(int offX, int offY)
        {
            // Shifts the window by an offset in the parent's coordinates.
            this.Location = new Point(this.Location.X + offX, this.Location.Y + offY);
        }


        /// <summary>
        /// 设置窗口的宽和高
        /// </summary>
        /// <param name="times"></param>
        public void SetWndSize(float times)
        {
            // Scales from the load-time size by (times + 1): times 0 keeps 150 x 150, times 1
            // gives 300 x 300.
            Width = (int)(rectSrcClient.Width * (times + 1));
            Height = (int)(rectSrcClient.Height * (times + 1));
            // Layout is recomputed for the new size before anything is hit-tested.
            this.InitFuctionInfo();

            // Places the window's bottom-right corner directionR pixels left of and above the
            // device's map point, using the same directionR as the drag limit.
            int directionR = (int)(High * 3 * frmParent.Times / frmParent.MapScale);
            Location = new Point(this.GetSrcPos().X - Width - directionR, this.GetSrcPos().Y - Height - directionR);
            Update();
            oldTimes = times;
        }

        /// <summary>
        /// 设置视频窗口信息 倍数 坐标 半径
        /// </summary>
        /// <param name="times"></param>
        /// <param name="ptShow"></param>
        /// <param name="R"></param>
        public void SetVideoInfo(float times,Point ptShow,int R)
        {
            // Scales from nOldWidth and nOldHeight by (times + 1) and puts the bottom-right corner
            // at ptShow, raised by R. Example: base 150 x 150, times 0.5, ptShow (400, 300), R 10
            // gives 225 x 225 at (175, 65).
            this.Size = new System.Drawing.Size((int)((times + 1f) * nOldWidth), (int)((times + 1f) * nOldHeight));
            ptShow.X -= this.Width;
            ptShow.Y -= this.Height;
            ptShow.Y -= R;
            this.Location = ptShow;
        }
        /// <summary>
        /// 视频窗口的响应同步刷新
        /// </summary>
        /// <param name="times"></param>
        public void SetVideoInfo(float times, int offX, int offY)
        {
            // Resizes and repositions through SetWndSize, measured from the current map point.
            SetWndSize(times);
        }
    }
}
