/*
 * Tests the VideoControl that opens beside a device: where it opens on the device's own circle,
 * turning the camera by dragging inside the picture with the view sector following, the bottom
 * buttons for cruise, snap, record and analyse, the close button, dragging by the title bar, and
 * the speed and hide buttons. Button positions are worked out from the control's size, with the
 * bottom row split into eighths, and private fields are read by reflection to check state not
 * exposed otherwise. Timed behaviour is waited for with Pump and PumpUntil.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class VideoTests : FormTest
    {
        private VideoControl OpenVideo()
        {
            ClickDeviceButton(DevicePoint, false);
            return Video(Device);
        }

        private DeviceElement Element(string device)
        {
            // First throws if no element has that device name.
            var devices = (List<DeviceElement>)typeof(FormMain).GetField("devices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
            return devices.First(d => d.Device == device);
        }

        private static Point BottomButton(VideoControl video, int index)
        {
            // Centre of the index-th eighth of the bottom row; index * Width is computed before
            // the division, so with width 640 index 2 gives 40 + 160 = 200.
            return new Point(video.Width / 16 + index * video.Width / 8, video.Height - video.Height / 16);
        }

        private static void Drag(VideoControl video, int dx, int dy)
        {
            // The drag starts at the centre of the picture, clear of the title bar and the bottom
            // row.
            Point c = new Point(video.Width / 2, video.Height / 2);
            Mouse(video, "MouseDown", c.X, c.Y);
            Mouse(video, "MouseMove", c.X + dx, c.Y + dy);
            // Pumps 700 ms between the move and the release and 300 ms after it, so the asserts
            // see the state after those waits.
            Pump(700);
            Mouse(video, "MouseUp", c.X + dx, c.Y + dy);
            Pump(300);
        }

        [Fact]
        public void LeftButtonOpensTheVideoBesideTheDevice()
        {
            VideoControl video = OpenVideo();

            Assert.True(video.Visible);
            // The video's right edge is 100 left of the device and its bottom edge 100 above it,
            // the mirror of the player's placement.
            Assert.Equal(new Point(DevicePoint.X - video.Width - 100, DevicePoint.Y - video.Height - 100), video.Location);
        }

        [Fact]
        public void EachDevicesButtonsAndVideoSitOnItsOwnCircle()
        {
            ClickDeviceButton(new Point(1050, 650), false, 400);    // 楼顶大镜头2: radius 80, not 100
            VideoControl video = Video("楼顶大镜头2");
            Assert.True(video.Visible);

            var button = (Rectangle)typeof(DeviceElement).GetField("rectOpenVideoBtn", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Element("楼顶大镜头2"));
            // The video's bottom-right corner meets the bottom-left corner of the device's
            // open-video button.
            Assert.Equal(new Point(video.Right, video.Bottom), new Point(button.Left, button.Bottom));
        }

        [Fact]
        public void DraggingInThePictureTurnsTheCameraAndTheViewSectorFollows()
        {
            VideoControl video = OpenVideo();
            Drag(video, 40, 0);
            // A 40-pixel drag to the right gives a horizontal angle from 1 to 90.
            short right = video.nUDHorizon;
            Assert.InRange(right, 1, 90);

            DeviceElement element = Element(Device);
            // The element drawing the view sector takes up the control's angle after pumping.
            Assert.True(PumpUntil(() => element.VideoHorizon == right));

            // Dragging left lowers the horizontal angle, dragging up raises the vertical one and
            // dragging down lowers it again.
            Drag(video, -40, 0);
            Assert.True(video.nUDHorizon < right);
            Drag(video, 0, -40);
            short up = video.nUDVertical;
            Assert.True(up > 0);
            Drag(video, 0, 40);
            Assert.True(video.nUDVertical < up);
        }

        [Fact]
        public void BottomButtonsToggleCruiseAnalyseAndRecordAndSnapSavesAPicture()
        {
            VideoControl video = OpenVideo();
            string snap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "snap");
            // Files are counted first, since the snap folder may already hold pictures from
            // earlier runs.
            int snaps = Directory.Exists(snap) ? Directory.GetFiles(snap).Length : 0;

            // Button 0 toggles cruise and button 3 toggles analyse; a second click on each turns
            // it off.
            Click(video, BottomButton(video, 0).X, BottomButton(video, 0).Y);
            Click(video, BottomButton(video, 3).X, BottomButton(video, 3).Y);
            Assert.True(video.IsCruising && video.IsAnalyzing);
            Click(video, BottomButton(video, 0).X, BottomButton(video, 0).Y);
            Click(video, BottomButton(video, 3).X, BottomButton(video, 3).Y);
            Assert.False(video.IsCruising || video.IsAnalyzing);

            // Button 1 saves one picture into the snap folder.
            Click(video, BottomButton(video, 1).X, BottomButton(video, 1).Y);
            Assert.Equal(snaps + 1, Directory.GetFiles(snap).Length);
        }

        [Fact]
        public void ARecordingShowsInTheCalendarAndCanBePicked()
        {
            VideoControl video = OpenVideo();
            Point record = BottomButton(video, 2);
            // before and after bracket the moment recording starts, for the check on the stored
            // start time.
            DateTime before = DateTime.Now;
            Click(video, record.X, record.Y);
            DateTime after = DateTime.Now;
            Assert.True(video.IsRecording);
            // Pumping 1100 ms makes the recording longer than a second before it is stopped.
            Pump(1100);
            Click(video, record.X, record.Y);
            Assert.False(video.IsRecording);

            PickTodaysRecord(Device, 2);
            DateTime picked = DateTime.MinValue;
            Assert.True(Form.GetCalendarDevice(Area, Device, ref picked));
            Assert.InRange(picked, before.AddSeconds(-1), after);    // the data file keeps the start to the second
        }

        [Fact]
        public void CloseButtonStopsEverythingAndSavesTheRecording()
        {
            VideoControl video = OpenVideo();
            Click(video, BottomButton(video, 0).X, BottomButton(video, 0).Y);
            Click(video, BottomButton(video, 2).X, BottomButton(video, 2).Y);
            // Counted after recording has started, so the close must add exactly one record.
            int records = Records().Length;

            // The close button sits in the top row at 15/16 of the width.
            Click(video, video.Width * 15 / 16, video.Height / 16);

            Assert.False(video.Visible || video.IsCruising || video.IsRecording);
            Assert.Equal(records + 1, Records().Length);
        }

        [Fact]
        public void ClosingTheMainWindowSavesARecordingInProgress()
        {
            VideoControl video = OpenVideo();
            Click(video, BottomButton(video, 2).X, BottomButton(video, 2).Y);
            int records = Records().Length;

            // Closing the form ends the recording in progress and saves it as a record.
            Form.Close();

            Assert.Equal(records + 1, Records().Length);
        }

        [Fact]
        public void DraggingTheTitleBarMovesTheWindowOnlyWithinItsLimit()
        {
            VideoControl video = OpenVideo();
            Point start = video.Location;
            // (20, 5) lies in the title bar, so the drag moves the window by the mouse's move,
            // here +40, +20.
            Mouse(video, "MouseDown", 20, 5);
            Mouse(video, "MouseMove", 60, 25);
            Mouse(video, "MouseUp", 60, 25);
            Assert.Equal(new Point(start.X + 40, start.Y + 20), video.Location);

            Mouse(video, "MouseDown", 20, 5);
            // A move of 5000 pixels goes past the limit and is refused, not clamped: the window
            // stays where the first drag left it.
            Mouse(video, "MouseMove", 20 + 5000, 5);
            Mouse(video, "MouseUp", 20 + 5000, 5);
            Assert.Equal(new Point(start.X + 40, start.Y + 20), video.Location);
        }

        [Fact]
        public void SpeedButtonsKeepTheSpeedFromOneToSevenAndHideButtonsHideTheBars()
        {
            VideoControl video = OpenVideo();
            Pump(600);
            // The three speed cells share width * 3 / 8 less 4 pixels; with width 640 each is (240
            // - 4) / 3 = 78 wide. minus is the centre of the first cell, which starts 2 pixels
            // right of the middle, and minus.X + 2 * cell is the third.
            int cell = (video.Width * 3 / 8 - 4) / 3;
            Point minus = new Point(video.Width / 2 + 2 + cell / 2, BottomButton(video, 0).Y);
            FieldInfo speed = typeof(VideoControl).GetField("nSpeed", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < 3; i++)
                Click(video, minus.X + 2 * cell, minus.Y);
            // The expected value is cast to byte because the field comes back boxed and a boxed
            // byte does not equal an int.
            Assert.Equal((byte)7, speed.GetValue(video));
            for (int i = 0; i < 8; i++)
                Click(video, minus.X, minus.Y);
            Assert.Equal((byte)1, speed.GetValue(video));

            // The top-row button at 13/16 and the bottom-right one at 15/16 hide the header and
            // function bars; the following move over the picture leaves both hidden.
            Click(video, video.Width * 13 / 16, video.Height / 16);
            Click(video, video.Width * 15 / 16, video.Height * 15 / 16);
            Mouse(video, "MouseMove", video.Width / 2, video.Height / 2);
            var header = (VideoControl.Header)typeof(VideoControl).GetField("header", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(video);
            var function = (VideoControl.Function)typeof(VideoControl).GetField("function", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(video);
            Assert.False(header.IsVisible || function.IsVisible);
        }
    }
}
