/*
 * Checks that the app starts on the login page with its login button disabled, using the Device
 * shared by the "device" test collection.
 */
using Xunit;

namespace LeistungApp.Tests
{
    [Collection("device")]
    public class StartTests
    {
        readonly Device _device;

        public StartTests(Device device) => _device = device;

        [Fact]
        public void StartShowsLoginPage()
        {
            var screen = _device.StartScreen;

            Assert.Contains("== Login ==", screen);
            Assert.Contains("LOGIN (disabled)", screen);
        }
    }
}
