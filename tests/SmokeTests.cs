using Xunit;
namespace ForestFirePreventionGeography.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Devices()
        {
            Assert.Equal(2, Player.PlayerBase.GetAreaDeviceList().Count);
            var f = new FormMain();
            f.Show();
            Assert.True(f.Visible);
            f.Close();
        }
    }
}
