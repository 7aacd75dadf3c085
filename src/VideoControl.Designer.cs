namespace ForestFirePreventionGeography
{
    partial class VideoControl
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tAngle = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tAngle
            // 
            this.tAngle.Tick += new System.EventHandler(this.tAngle_Tick);
            // 
            // VideoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VideoControl";
            this.Load += new System.EventHandler(this.VideoControl_Load);
            this.ReceiveHorizon += new System.EventHandler<IVideo.HorizonEventArgs>(this.VideoControl_ReceiveHorizon);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.VideoControl_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.VideoControl_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VideoControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.VideoControl_MouseUp);
            this.ReceiveVertical += new System.EventHandler<IVideo.VerticalEventArgs>(this.VideoControl_ReceiveVertical);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer tAngle;
    }
}
