/*
 * Implements a 150-pixel square player overlay on a FormMap, painted through OnPlayerPaint. A
 * Header strip at the top shows area, device and played time with a close box, and a Function
 * strip at the bottom holds play/pause, a progress bar and fast and slow buttons. The constructor
 * sets the size before the nested helpers compute their rectangles from Width and Height, and that
 * layout is computed once. Clicks reach both helpers' HitTest only on a second click within the
 * allowed window, dragging the header moves the control with an outline drawn on the form's Paint,
 * and a one-second timer copies the play position into the progress value that DrawFunction reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Player;

namespace ForestFirePreventionGeography
{
    public class PlayerControl : PlayerBase
    {
        /// <summary>
        /// Header and Function each keep a reference back to this control and read its Width,
        /// Height and playback members, so they are created only after the size is set.
        /// </summary>
        private Header header;
        private Function function;
        /// <summary>
        /// Form whose Paint event is subscribed in the constructor and unsubscribed in Dispose; the
        /// constructor dereferences it, so it must not be null.
        /// </summary>
        private FormMap parent_frm = null;
        /// <summary>
        /// isClicked and clickTime form a two-click gate: the first click only records the time,
        /// and the buttons react to the next click that comes soon enough.
        /// </summary>
        private bool isClicked = false;
        private DateTime clickTime;

        private System.Windows.Forms.Timer timerT;

        // 调整大小
        private Rectangle rectFrm = new Rectangle();
        /// <summary>
        /// rectFrm holds the dragged outline in the parent's coordinates, while curMouse holds the
        /// last pointer position in this control's coordinates.
        /// </summary>
        private bool IsMouseDown = false;
        private Point curMouse = new Point();
        private System.ComponentModel.IContainer components = null;

        #region 构造函数
        public PlayerControl(FormMap frm)
        {
            parent_frm = frm;

            // Width and Height must be set before InitData, since both helpers divide them into an
            // 8 by 8 grid; 150 / 8 gives 18-pixel cells.
            this.Width = this.Height = 150;
            InitializeComponent();
            
            header = new Header(this);
            function = new Function(this);

            // PlayPosition is scaled by 100 to match the CELL divisor used for the progress bar,
            // so 0.5 becomes 50.
            InitData(Convert.ToInt32(PlayPosition * 100));

            // The drag outline is drawn during the form's own Paint, so it can appear outside this
            // control's bounds.
            parent_frm.Paint += new PaintEventHandler(parent_Paint);
        }

        private void parent_Paint(object sender, PaintEventArgs e)
        {
            // Draws only while a header drag is in progress; rectFrm is in the form's coordinates
            // because OnMouseDown seeds it from this.Location.
            if (IsMouseDown)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawRectangle(Pens.Black, rectFrm);
            }
        }
        #endregion

        #region 重写的方法
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The progress value is refreshed once per second through timerT_Tick.
            timerT.Interval = 1000;
            timerT.Start();
        }

        /// <summary>
        /// Paint
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPlayerPaint(IPlayer.EventArgsPaint e)
        {
            base.OnPlayerPaint(e);

            Graphics g = e.Graphics;

            // Both helpers draw with rectangles computed in InitData, so they follow the size the
            // control had at construction.
            header.DrawHeader(g);
            function.DrawFunction(g);
        }
        /// <summary>
        /// Mouse Click
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Hit testing happens only on the second click: with a DoubleClickTime of 500 ms, the
            // second click must come within 2500 ms of the first; a slower one restarts the window
            // and the gate stays armed.
            if (isClicked)
            {
                // 再次点击
                TimeSpan diff = DateTime.Now - clickTime;
                if (diff.TotalMilliseconds < SystemInformation.DoubleClickTime * 5)
                {
                    Point pt = e.Location;
                    header.HitTest(pt);
                    function.HitTest(pt);
                    // Clearing the flag makes the following click start a new pair instead of
                    // triggering the buttons again.
                    isClicked = false;
                }
                else
                    clickTime = DateTime.Now;
            }
            else
            {
                isClicked = true;
                clickTime = DateTime.Now;
            }
        }


        #region 调整大小
        /// <summary>
        /// 绘制控件框线
        /// </summary>
        private void DrawFrawFrame()
        {
            // Invalidate queues a repaint of the parent, and the rectangle is then drawn straight
            // onto a Graphics created for it.
            this.Parent.Invalidate();
            Graphics g = this.Parent.CreateGraphics();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawRectangle(Pens.Black, rectFrm);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // The outline starts at the control's current bounds on every press, so a release
            // without movement leaves the control where it was.
            rectFrm.Location = this.Location;
            rectFrm.Size = this.Size;
            // Only presses inside the header strip start a drag; that strip spans the full width,
            // close box included.
            if (header.rectClient.Contains(e.Location))
            {
                IsMouseDown = true;
                curMouse = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsMouseDown)
            {
                // The control does not move until release, so offsets stay relative to the same
                // origin: pressing at (10,5) and moving to (30,8) shifts the outline 20 right and
                // 3 down.
                int xOffset = e.Location.X - curMouse.X;
                int yOffset = e.Location.Y - curMouse.Y;
                rectFrm.X += xOffset;
                rectFrm.Y += yOffset;
                curMouse = e.Location;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Applies the accumulated outline position on any release; without a drag this leaves
            // the location unchanged, because OnMouseDown reset rectFrm to it.
            this.Location = rectFrm.Location;
            rectFrm.Location = this.Location;
            IsMouseDown = false;
        }

        #endregion

        #endregion
  
        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitData(int progress)
        {
            // rectPro's width is recomputed from nProgress on each draw, so assigning nProgress
            // after the layout still takes effect.
            header.InitHeaderData(8, 8);
            function.InitFunctionData(8, 8);
            function.nProgress = progress;
        }

        /// <summary>
        /// 播放完自动关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayerControl_PlayEnd(object sender, EventArgs e)
        {
            // Runs the same stop, close and hide sequence as the header's close box, automatically
            // when PlayEnd fires.
            Stop();
            Close();
            this.Visible = false;
        }

        private void timerT_Tick(object sender, EventArgs e)
        {
            // Only updates the stored value; the bar changes the next time DrawFunction runs.
            function.nProgress = Convert.ToInt32(PlayPosition * 100);
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Unsubscribing keeps the form from calling parent_Paint on a disposed control; a new
            // delegate with the same target and method removes the existing one.
            if (disposing)
                parent_frm.Paint -= new PaintEventHandler(parent_Paint);
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerT = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerT
            // 
            this.timerT.Tick += new System.EventHandler(this.timerT_Tick);
            // 
            // PlayerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PlayerControl";
            this.PlayEnd += new System.EventHandler(this.PlayerControl_PlayEnd);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        /// <summary>
        /// 标题栏
        /// </summary>
        internal sealed class Header
        {
            #region 属性
            private PlayerControl parent = null;
            private String area = String.Empty;
            private String device = String.Empty;
            private String curTime = String.Empty;

            private Rectangle rectClose = new Rectangle();
            /// <summary>
            /// Public because PlayerControl.OnMouseDown uses it as the drag handle.
            /// </summary>
            public Rectangle rectClient = new Rectangle();
            private Point pt = new Point();
            private Font newFont = new System.Drawing.Font("Arial Black", 6, FontStyle.Regular);
            private Point lt = new Point();
            private Point lb = new Point();
            private Point rt = new Point();
            private Point rb = new Point();
            #endregion

            #region 重写的方法
            public Header(PlayerControl p)
            {
                parent = p;
            }

            public void HitTest(Point pt)
            {
                // The close box acts like PlayEnd: playback stops, the player closes and the
                // control is hidden.
                if (rectClose.Contains(pt))
                {
                    parent.Stop();
                    parent.Close();
                    parent.Visible = false;
                }
            }

            /// <summary>
            /// 初始化头部数据
            /// </summary>
            /// <param name="nXCell">列</param>
            /// <param name="nYCell">行</param>
            public void InitHeaderData(int nXCell, int nYCell)
            {
                // With a 150 by 150 control and 8 cells, cells are 18 pixels; rectClient becomes
                // (1,1,148,16) after shrinking by 1, and rectClose starts at (132,0,18,18) and
                // shrinks by 2 to (134,2,14,14).
                int nXWidth = parent.Width / nXCell;
                int nYHeight = parent.Height / nYCell;
                rectClient = new Rectangle(0, 0, parent.Width, nYHeight);
                rectClose = new Rectangle(parent.Width - nXWidth, 0, nXWidth, nYHeight);
                rectClient.Inflate(-1, -1);
                rectClose.Inflate(-2, -2);
                // Corners of the shrunken close box; lines lt to rb and lb to rt form its X, here
                // (134,2) to (148,16) and (134,16) to (148,2).
                lt = rectClose.Location;
                lb = new Point(rectClose.X, rectClose.Y + rectClose.Height);
                rt = new Point(rectClose.X + rectClose.Width, rectClose.Y);
                rb = new Point(rectClose.X + rectClose.Width, rectClose.Y + rectClose.Height);
            }

            /// <summary>
            /// 绘制头部
            /// </summary>
            /// <param name="g"></param>
            public void DrawHeader(Graphics g)
            {
                g.FillRectangle(Brushes.DarkGray, rectClient);
                g.DrawRectangle(Pens.Black, rectClose);
                g.DrawLine(Pens.Black, lt, rb);
                g.DrawLine(Pens.Black, lb, rt);

                // The text position is reset on each paint, then moved down one font height per
                // line, so the three lines stack from the top-left corner.
                pt.X = pt.Y = 0;
                device = parent.Device;
                area = parent.Area;
                // Played time as hours, minutes, seconds and milliseconds: 1 minute 5.042 seconds
                // gives 00:01:05:042.
                curTime = string.Format("当前时长:{0:D2}:{1:D2}:{2:D2}:{3:D3}", parent.PlayedTime.Hours, parent.PlayedTime.Minutes, parent.PlayedTime.Seconds, parent.PlayedTime.Milliseconds);
                g.DrawString("区域名：" + area, newFont, Brushes.Black, pt);
                pt.Offset(new Point(0, newFont.Height));
                g.DrawString("设备名：" + device, newFont, Brushes.Black, pt);
                pt.Offset(new Point(0, newFont.Height));
                g.DrawString("播放时长：" + curTime, newFont, Brushes.Black, pt);
            }
            #endregion
        }

        /// <summary>
        /// 功能栏
        /// </summary>
        internal sealed class Function
        {
            #region 属性
            /// <summary>
            /// nProgress is treated as a share out of CELL of the progress rectangle's width.
            /// </summary>
            private const int CELL = 100;
            private PlayerControl parent = null;
            private Rectangle rectClient = new Rectangle();
            private Rectangle rectStartBtn = new Rectangle();
            private Rectangle rectProgress = new Rectangle();
            private Rectangle rectFastBtn = new Rectangle();
            private Rectangle rectSlowBtn = new Rectangle();

            /// <summary>
            /// lt, lb and rm are the corners of the triangle drawn when IsOn is false.
            /// </summary>
            private Point lt = new Point();
            private Point lb = new Point();
            private Point rm = new Point();

            private Point[] pts = null;
            private Rectangle rect = new Rectangle();
            /// <summary>
            /// The filled part of the bar; its location and height come from InitFunctionData and
            /// its width from DrawFunction.
            /// </summary>
            private Rectangle rectPro;

            // 开关状态
            private bool isOn = false;
            public bool IsOn { get { return isOn; } set { isOn = value; } }
            // 播放进度
            private int progress;
            public int nProgress { get { return progress; } set { progress = value; } }
            #endregion
            #region 重写的方法
            public Function(PlayerControl p)
            {
                parent = p;
                // Starts on, so the first press on the start button calls Pause.
                IsOn = true;
            }

            public void HitTest(Point pt)
            {
                // Buttons are tested in the order start, fast, slow; their rectangles do not
                // overlap, so at most one acts per click.
                if (rectStartBtn.Contains(pt))
                {
                    if (IsOn)
                    {
                        parent.Pause();
                        IsOn = false;
                    }
                    else
                    {
                        parent.Continue();
                        IsOn = true;
                    }
                }
                else if (rectFastBtn.Contains(pt))
                {
                    // Fast is only called while Speed is below 4, and Slow only while it is above
                    // -4.
                    if(parent.Speed < 4)
                        parent.Fast();
                }
                else if (rectSlowBtn.Contains(pt))
                {
                    if(parent.Speed > -4)
                        parent.Slow();
                }
            }

            /// <summary>
            /// 初始化功能栏数据
            /// </summary>
            /// <param name="nXCell">列</param>
            /// <param name="nYCell">行</param>
            public void InitFunctionData(int nXCell, int nYCell)
            {
                int nXWidth = parent.Width / nXCell;
                int nYHeight = parent.Height / nYCell;
                // The strip occupies the bottom grid row; with 18-pixel cells it starts at y 132
                // and holds start at x 0, progress at x 18 spanning two cells, fast at x 54 and
                // slow at x 72, leaving the rest of the row empty.
                rectClient.Location = new Point(0, parent.Height - nYHeight);
                rectClient.Width = parent.Width;
                rectClient.Height = nYHeight;
                rectStartBtn.Location = rectClient.Location;
                rectStartBtn.Width = nXWidth;
                rectStartBtn.Height = nYHeight;
                rectProgress.Location = rectClient.Location;
                rectProgress.Offset(nXWidth, 0);
                rectProgress.Width = 2 * nXWidth;
                rectProgress.Height = nYHeight;
                rectFastBtn.Location = rectClient.Location;
                rectFastBtn.Offset(3 * nXWidth, 0);
                rectFastBtn.Width = nXWidth;
                rectFastBtn.Height = nYHeight;
                rectSlowBtn.Location = rectClient.Location;
                rectSlowBtn.Offset(4 * nXWidth, 0);
                rectSlowBtn.Width = nXWidth;
                rectSlowBtn.Height = nYHeight;

                rectClient.Inflate(-1, -1);
                rectStartBtn.Inflate(-2, -2);
                rectProgress.Inflate(-2, -2);
                rectFastBtn.Inflate(-2, -2);
                rectSlowBtn.Inflate(-2, -2);

                // The icon area is the start button shrunk by 3 more: (2,134,14,14) becomes
                // (5,137,8,8), giving triangle points (5,137), (5,145) and (13,141).
                rect = new Rectangle(rectStartBtn.Location, rectStartBtn.Size);
                rect.Inflate(-3, -3);
                lt = rect.Location;
                lb = new Point(rect.X, rect.Y + rect.Height);  
                rm = new Point(rect.X + rect.Width, rect.Y + rect.Height / 2);
                pts = new Point[] { lt, lb, rm };

                float proWidth = rectProgress.Width / CELL;
                proWidth *= nProgress;
                // The location and height set here, (21,135) and 12 for the default size, are
                // kept; DrawFunction overwrites only the width.
                rectPro = new Rectangle();
                rectPro.Location = rectProgress.Location;
                rectPro.Size = new Size((int)proWidth, rectProgress.Height);
                rectPro.Inflate(-1, -1);
            }

            /// <summary>
            /// 绘制功能块
            /// </summary>
            /// <param name="g"></param>
            public void DrawFunction(Graphics g)
            {
                g.FillRectangle(Brushes.DarkGray, rectClient);
                g.DrawRectangle(Pens.Black, rectStartBtn);
                // Red square while IsOn, green triangle otherwise.
                if (IsOn)
                    g.FillRectangle(Brushes.Red, rect);
                else
                    g.FillPolygon(Brushes.Green, pts);
                g.DrawRectangle(Pens.Black, rectProgress);


                // 进度
                rectPro.Width = (int)((float)rectProgress.Width / CELL * nProgress);

                // The width was just recomputed as a float share of the bar: a 32-pixel bar with
                // nProgress 50 gives 16 pixels, and 100 fills all 32.
                g.FillRectangle(Brushes.Green, rectPro);

                g.DrawRectangle(Pens.Black, rectFastBtn);
                g.DrawRectangle(Pens.Black, rectSlowBtn);
            }
            #endregion
        }
    }
}
