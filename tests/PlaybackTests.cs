/*
 * Checks that a recording picked in the calendar plays in a PlayerControl next to its device and
 * hides when it ends, that nothing plays without such a pick, that the player's buttons pause,
 * resume and change speed within limits, and that the month calendar bolds the days with
 * recordings. Playback runs over time, so the facts pump messages with Pump and PumpUntil and read
 * PlayedTime, Visible and Speed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class PlaybackTests : FormTest
    {
        private PlayerControl Player()
        {
            // Null until the form has created a player, which
            // NothingPlaysWithoutAPickedTimeOfThatDevice relies on.
            return Form.Controls.OfType<PlayerControl>().FirstOrDefault();
        }

        /// <summary>
        /// A button of the player answers to a second click soon after the first.
        /// </summary>
        private static void ClickBottom(PlayerControl player, double cell)
        {
            // Width / 8 is integer division before the multiply, so with a width of 800, cell 3.5
            // clicks x = 100 * 3.5 = 350; y lies a sixteenth of the height above the bottom.
            Click(player, (int)(player.Width / 8 * cell), player.Height - player.Height / 16);
            Click(player, (int)(player.Width / 8 * cell), player.Height - player.Height / 16);
        }

        [Fact]
        public void APickedRecordPlaysBesideTheDeviceAndClosesAtItsEnd()
        {
            PickTodaysRecord(Device, 0);    // 2 s long
            ClickDeviceButton(DevicePoint, true);

            PlayerControl player = Player();
            Assert.True(player.Visible);
            // The player's left edge is 100 right of the device and its bottom edge 100 above it.
            Assert.Equal(new Point(DevicePoint.X + 100, DevicePoint.Y - player.Height - 100), player.Location);
            Assert.Equal(Area, player.Area);
            Assert.Equal(Device, player.Device);
            Assert.True(PumpUntil(() => player.PlayedTime > TimeSpan.Zero));
            Assert.True(PumpUntil(() => !player.Visible));
        }

        [Fact]
        public void NothingPlaysWithoutAPickedTimeOfThatDevice()
        {
            // The device is selected in the calendar but no time is picked, so no player is made.
            Form.SetCalendarDevice(Area, Device);
            ClickDeviceButton(DevicePoint, true);
            Assert.Null(Player());

            PickTodaysRecord(Device, 0);
            // A time is picked for Device, but the click is on another device's button, so still
            // nothing plays.
            ClickDeviceButton(new Point(1050, 650), true, 400);    // 楼顶大镜头2
            Assert.Null(Player());
        }

        [Fact]
        public void PlayerButtonsPauseContinueAndChangeSpeedWithinLimits()
        {
            PickTodaysRecord(Device, 1);    // 60 s long
            ClickDeviceButton(DevicePoint, true);
            PlayerControl player = Player();

            // Cell 0.5 toggles pause; pumping 300 ms while paused leaves PlayedTime unchanged.
            ClickBottom(player, 0.5);
            TimeSpan paused = player.PlayedTime;
            Pump(300);
            Assert.Equal(paused, player.PlayedTime);
            ClickBottom(player, 0.5);
            Assert.True(PumpUntil(() => player.PlayedTime > paused));

            // Six clicks on cell 3.5 stop at speed 4, and ten on cell 4.5 stop at -4, showing both
            // limits.
            for (int i = 0; i < 6; i++)
                ClickBottom(player, 3.5);
            Assert.Equal(4, player.Speed);
            for (int i = 0; i < 10; i++)
                ClickBottom(player, 4.5);
            Assert.Equal(-4, player.Speed);
        }

        [Fact]
        public void CalendarArrowsChangeTheMonthAndBoldTheDaysWithRecordings()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(DataFile);
            // The new row is written back into the data file before the calendar reads it.
            ds.Tables["Record"].Rows.Add(Area, "楼顶大镜头2", "2026-12-01T00:00:00", "30");    // at midnight on the first
            ds.WriteXml(DataFile);
            Form.SetCalendarDevice(Area, "楼顶大镜头2");
            MonthlyCalendar calendar = Child<MonthlyCalendar>();
            var bold = (List<int>)typeof(MonthlyCalendar).GetField("listBoldDates", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(calendar);
            // Months from today to December 2026: with today in March 2026, 2026*12+12 -
            // (2026*12+3) = 9 clicks on the right arrow at x 285; a negative count uses the left
            // arrow at x 105.
            int months = 2026 * 12 + 12 - (DateTime.Today.Year * 12 + DateTime.Today.Month);
            for (int i = 0; i < Math.Abs(months); i++)
                Click(calendar, months > 0 ? 285 : 105, 10);

            Pump(200);
            Assert.Equal(new[] { 1, 3 }, bold.OrderBy(day => day));    // December 2026: the 3rd in Data.xml
            // One more month forward, January 2027, has no recordings, so the bold list is
            // emptied.
            Click(calendar, 285, 10);
            Pump(200);
            Assert.Empty(bold);
        }
    }
}
