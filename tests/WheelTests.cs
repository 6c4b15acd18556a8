/*
 * Tests that a filter wheel and a camera opened on the same Ccd share one CameraElem. The wheel
 * refuses moves until it is connected, logs each accepted move as a SetFilter command, and a light
 * exposure sends the chosen filter again.
 */
using System;
using Xunit;

namespace ASCOM.RalvatroCCD.Tests
{
    public class WheelTests : Rig
    {
        [Fact]
        public void WheelSharesTheCameraAndItsNextLightFrameUsesTheFilter()
        {
            GXCamera camera = Camera(Ccd);
            GxFilterWheel wheel = Wheel(Ccd);
            Assert.Throws<Exception>(() => wheel.Position = 1);
            wheel.Connected = true;
            int i;
            CameraElem shared = CameraHandler.FindId(Ccd, out i);
            Assert.True(shared.CameraConnect && shared.FiltersConnect);
            Assert.Equal(new[] { "Luminance", "Red", "Green", "Blue", "H-alpha" }, wheel.Names);
            Assert.Equal(new[] { 0, 12, 10, 18, -25 }, wheel.FocusOffsets);

            wheel.Position = 3;
            Assert.Contains("SetFilter 1001 3", Log());
            // Position 5 is refused: the wheel stays at 3 and logs no command for 5.
            wheel.Position = 5;
            Assert.Equal(3, wheel.Position);
            Assert.DoesNotContain("SetFilter 1001 5", Log());

            // Clearing the log first means the SetFilter found below comes from the exposure, not
            // from the earlier move.
            ClearLog();
            camera.StartExposure(0.1, true);
            Assert.Contains("SetFilter 1001 3", Log());
            // Top left pixel: position 64 * 47, and 0.1 s of light through filter 3.
            Assert.Equal(64 * 47 + 405, ((int[,])camera.ImageArray)[0, 0]);

            // Dropping the camera leaves the wheel connected and still able to move.
            camera.Connected = false;
            Assert.True(wheel.Connected);
            wheel.Position = 1;
            Assert.Contains("SetFilter 1001 1", Log());
        }
    }
}
