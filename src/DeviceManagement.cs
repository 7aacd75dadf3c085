/*
 * Wraps one monitored device's VideoControl, which is created on the map form and bound to an area
 * and a device when the object is built. OpenVideo logs into the encoder and shows the video sized
 * by the map's zoom, and OpenPlayer opens a separate replay window next to the device.
 * ModifyDevicePosition forwards map pans to the video and OnMapTimes forwards zooms. ExitDevice
 * ends the session.
 */
using System;
using System.Drawing;

namespace ForestFirePreventionGeography
{
    //
    // 管理一个设备的视频窗口和录像回放
    class DeviceManagement
    {
        #region 字段属性
        /// <summary>
        /// Device position in map pixels, taken from the video's longitude and latitude values
        /// converted to integers; OpenPlayer turns it into window coordinates with MapToClient.
        /// </summary>
        public Point Location { get { return new Point(Convert.ToInt32(video.Longitude), Convert.ToInt32(video.Latitude)); } }
        public UInt32 High { get { return video.High; } }

        //
        // 视频最近收到的角度
        public Int16 nUDHorizon { get { return video.nUDHorizon; } }
        public Int16 nUDVertical { get { return video.nUDVertical; } }

        private FormMap parent;
        private string area;
        private string device;
        private VideoControl video;
        #endregion

        #region 类方法
        /// <summary>
        /// 构造函数，把视频窗口绑定到设备
        /// </summary>
        /// <param name="parent">地图窗口</param>
        /// <param name="area">监控区域</param>
        /// <param name="device">监控设备</param>
        public DeviceManagement(FormMap parent, string area, string device)
        {
            this.parent = parent;
            this.area = area;
            this.device = device;
            video = new VideoControl(parent);
            video.BindDevice(area, device);
        }

        /// <summary>
        /// 登录编码器，打开视频并显示在设备旁
        /// </summary>
        public void OpenVideo()
        {
            video.LoginEncoder();
            video.OpenVideo();
            video.SetWndSize(parent.Times);
            video.Visible = true;
            video.BringToFront();
        }

        /// <summary>
        /// 在设备旁打开回放窗口，播放 dt 开始的录像
        /// </summary>
        /// <param name="dt">录像开始时间</param>
        public void OpenPlayer(DateTime dt)
        {
            PlayerControl player = new PlayerControl(parent);
            Point pt = parent.MapToClient(Location);
            // The offset in window pixels grows with height and zoom: High 50, Times 1 and
            // MapScale 15 give r = 10, so the player's bottom-left corner lands 10 px right of and
            // 10 px above the device point.
            int r = (int)(High * 3 * parent.Times / parent.MapScale);
            player.Location = new Point(pt.X + r, pt.Y - player.Height - r);
            player.Parent = parent;
            player.BringToFront();
            player.Play(area, device, dt);
        }

        public void ModifyDevicePosition(int offX, int offY)
        {
            video.MovePosition(offX, offY);
        }

        public void OnMapTimes(float times, int offX, int offY)
        {
            video.SetVideoInfo(times, offX, offY);
        }

        /// <summary>
        /// 退出时停止识别、录像、巡航，关闭视频并注销
        /// </summary>
        public void ExitDevice()
        {
            // Each running activity is stopped before CloseVideo and LogoutEncoder, which reverses
            // the login-then-open order used by OpenVideo.
            if (video.IsAnalyzing)
                video.StopAnalyze();
            if (video.IsRecording)
                video.StopRecord();
            if (video.IsCruising)
                video.StopCruise();
            video.CloseVideo();
            video.LogoutEncoder();
        }
        #endregion
    }
}
