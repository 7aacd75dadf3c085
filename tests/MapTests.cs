/*
 * Drives the main form's map with simulated mouse input: panning by drag, zooming by wheel, the
 * hawk-eye overview, the device list and the time axis. Each fact checks where map points land
 * through MapToClient and, where a video is open, that its VideoControl moves by the same amount
 * as its device. The expected numbers assume a form whose map starts unpanned and unscaled, as the
 * first fact asserts.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using ForestFirePreventionGeography.Control;
using ForestFirePreventionGeography.MapElement;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class MapTests : FormTest
    {
        [Fact]
        public void StartsWithEveryDeviceOfTheDataFileOnTheMap()
        {
            // Equal compares the two sequences in order, so the form must hold its VideoControls
            // in the order of the data file.
            Assert.Equal(new[] { "计算机学院 楼顶大镜头1", "计算机学院 楼顶大镜头2", "林场 瞭望塔1" },
                Form.Controls.OfType<VideoControl>().Select(v => v.AreaName + " " + v.DeviceName));
            // At the start map and client coordinates coincide, so DevicePoint can be used
            // directly as a client point.
            Assert.Equal(DevicePoint, Form.MapToClient(DevicePoint));
            Assert.True(Child<DeviceList>().Visible && Child<MonthlyCalendar>().Visible && Child<HawEyeControl>().Visible);
        }

        [Fact]
        public void DraggingPansTheMapAndTheOpenVideoFollows()
        {
            // Centring the map through the hawk-eye first leaves room to drag left and up, which
            // would otherwise be refused as in TheMapCannotBeDraggedOffTheWindow.
            Form.MoveMapForHawEye(0.5f, 0.5f);
            ClickDeviceButton(DevicePoint, false);
            Point device = Form.MapToClient(DevicePoint);
            Point video = Video(Device).Location;

            Mouse(Form, "MouseDown", 400, 300);
            Mouse(Form, "MouseMove", 350, 270);
            // While the button is held, OffPoint is the move from the press point: 350 - 400 = -50
            // and 270 - 300 = -30.
            Assert.Equal(new Point(-50, -30), Form.OffPoint);
            Mouse(Form, "MouseUp", 350, 270);
            Mouse(Form, "MouseMove", 300, 200);

            // After the release the offset is folded into the map position and reset, and a move
            // with no button held pans nothing.
            Assert.Equal(Point.Empty, Form.OffPoint);
            Assert.Equal(new Point(device.X - 50, device.Y - 30), Form.MapToClient(DevicePoint));
            Assert.Equal(new Point(video.X - 50, video.Y - 30), Video(Device).Location);
        }

        [Fact]
        public void TheMapCannotBeDraggedOffTheWindow()
        {
            Mouse(Form, "MouseDown", 400, 300);
            // A drag of +50, +50 from the starting position is refused: the offset stays zero and
            // the map does not move.
            Mouse(Form, "MouseMove", 450, 350);
            Assert.Equal(Point.Empty, Form.OffPoint);
            Assert.Equal(DevicePoint, Form.MapToClient(DevicePoint));
        }

        [Fact]
        public void WheelZoomsAroundTheMouseWithinBoundsAndResizesTheVideo()
        {
            ClickDeviceButton(DevicePoint, false);
            int width = Video(Device).Width;

            // One notch of 120 multiplies the zoom by 1.25. The map point under the mouse stays
            // under it, so (600, 400) still maps to (600, 400).
            Mouse(Form, "MouseWheel", 600, 400, 120);
            Assert.Equal(1.25f, Form.Times);
            Assert.Equal(new Point(600, 400), Form.MapToClient(new Point(600, 400)));
            Assert.True(Video(Device).Width > width);

            // Ten further notches would pass 2, and ten notches down would pass 0.5, so both
            // asserts show the zoom is clamped to that range.
            for (int i = 0; i < 10; i++)
                Mouse(Form, "MouseWheel", 600, 400, 120);
            Assert.Equal(2f, Form.Times);
            for (int i = 0; i < 10; i++)
                Mouse(Form, "MouseWheel", 600, 400, -120);
            Assert.Equal(0.5f, Form.Times);
        }

        [Fact]
        public void ClickingTheHawkEyeCentresTheMapThereAndMovesTheOpenVideo()
        {
            ClickDeviceButton(DevicePoint, false);
            Point device = Form.MapToClient(DevicePoint);
            Point video = Video(Device).Location;

            // Clicking (100, 75) in the hawk-eye puts map point (800, 600) at client point (600,
            // 400).
            Click(Child<HawEyeControl>(), 100, 75);

            Assert.Equal(new Point(600, 400), Form.MapToClient(new Point(800, 600)));
            Point moved = Form.MapToClient(DevicePoint);
            // The video keeps its offset from the device: it moves by exactly the device's move.
            Assert.Equal(new Point(video.X + moved.X - device.X, video.Y + moved.Y - device.Y), Video(Device).Location);
        }

        [Fact]
        public void DraggingTheHawkEyeFrameMovesTheMapAndRepaintsTheFrame()
        {
            HawEyeControl hawEye = Child<HawEyeControl>();
            bool repainted = false;
            // Invalidated fires when the control asks to be repainted, which is how the test sees
            // the frame redrawn.
            hawEye.Invalidated += delegate { repainted = true; };

            // A 10-pixel move with the button held inside the frame pans the map at once.
            Mouse(hawEye, "MouseDown", 50, 50);
            Mouse(hawEye, "MouseMove", 60, 60);

            Point dragged = Form.MapToClient(DevicePoint);
            Assert.NotEqual(DevicePoint, dragged);
            Assert.True(repainted);

            Mouse(hawEye, "MouseUp", 60, 60);       // the click of the release does not move the frame again
            Mouse(hawEye, "MouseClick", 60, 60);
            Assert.Equal(dragged, Form.MapToClient(DevicePoint));
        }

        [Fact]
        public void DeviceListUnfoldsAreasAndCentresThePickedDevice()
        {
            DeviceList list = Child<DeviceList>();
            Click(list, 60, 20);    // 计算机学院 unfolds
            Click(list, 60, 40);    // 楼顶大镜头1
            // The picked device is moved to client (600, 400).
            Assert.Equal(new Point(600, 400), Form.MapToClient(DevicePoint));

            Click(list, 60, 20);    // 计算机学院 folds: 林场 is second again
            Click(list, 60, 40);    // 林场 unfolds
            Click(list, 60, 60);    // 瞭望塔1 at (450, 900): centred as far as the map reaches
            // The map stops at its edge: x 450 stays at 450 and y moves up by 400 only.
            Assert.Equal(new Point(450, 500), Form.MapToClient(new Point(450, 900)));
        }

        [Fact]
        public void TheTimeAxisTakesTheWheelAndDragsOverItInsteadOfTheMap()
        {
            // The time axis is a private field of FormMain and is read by reflection.
            TimeAsix asix = (TimeAsix)typeof(FormMain).GetField("timeAsix", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
            // Ten pixels above the bottom of the client area lies on the time axis.
            int y = Form.ClientSize.Height - 10;

            Mouse(Form, "MouseWheel", 300, y, 120);
            // The wheel there sets the axis's Times to 2 and leaves the map zoom at 1.
            Assert.Equal(2, asix.Times);
            Assert.Equal(1f, Form.Times);

            Mouse(Form, "MouseDown", 300, y);
            Mouse(Form, "MouseMove", 250, y);
            // The drag is taken by the axis, which sets bCheckAsix, and the map offset stays zero.
            Assert.True(asix.bCheckAsix);
            Assert.Equal(Point.Empty, Form.OffPoint);
        }
    }
}
