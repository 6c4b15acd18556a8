using System;
using System.Globalization;
using System.Threading;
using ASCOM.DeviceInterface;
using Xunit;

namespace ASCOM.RalvatroCCD.Tests
{
    public class ImageTests : Rig
    {
        /// <summary>
        /// Checks every pixel against the stand-in's encoding: the position of the binned pixel's
        /// first chip pixel (rows counted from the bottom edge) plus the same signal everywhere.
        /// Returns that signal.
        /// </summary>
        private static int CheckPositions(GXCamera camera, int[,] image)
        {
            int bin = camera.BinX, chipW = camera.CameraXSize, chipH = camera.CameraYSize;
            Assert.Equal(camera.NumX, image.GetLength(0));
            Assert.Equal(camera.NumY, image.GetLength(1));
            // Example: with bin 2, StartX 3 and StartY 4 on the 64x48 CCD, pixel (0,0) gives 3*2 +
            // 64*(24-4-1-0)*2 = 6 + 2432 = 2438. Rows count down as y grows, so image row 0 is the
            // highest binned row.
            Func<int, int, int> position = (x, y) =>
                (camera.StartX + x) * bin + chipW * (chipH / bin - camera.StartY - 1 - y) * bin;
            int signal = image[0, 0] - position(0, 0);
            for (int y = 0; y < image.GetLength(1); y++)
                for (int x = 0; x < image.GetLength(0); x++)
                    Assert.Equal(position(x, y) + signal, image[x, y]);
            return signal;
        }

        [Theory]
        [InlineData(Ccd, 0.1)]  // taken synchronously
        [InlineData(Ccd, 0.5)]  // ended by ExpTimer
        [InlineData(Cmos, 0.3)] // timed by the camera
        public void ExposureReadsBackTheSubframePixelByPixel(uint id, double seconds)
        {
            GXCamera camera = Camera(id);
            camera.BinX = 2;
            camera.BinY = 2;
            camera.StartX = 3;
            camera.StartY = 4;
            camera.NumX = 10;
            camera.NumY = 8;
            DateTime before = DateTime.UtcNow;
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A culture with a decimal comma checks that the exposure does not depend on the
            // current number format. The culture is restored once the image has been read.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a decimal comma
            camera.StartExposure(seconds, true);
            // As the InlineData notes say, only the CCD at 0.25 s or less has finished when
            // StartExposure returns.
            bool synchronous = (id == Ccd) && (seconds <= 0.25);
            Assert.Equal(synchronous ? CameraStates.cameraIdle : CameraStates.cameraExposing, camera.CameraState);
            WaitFor(() => camera.ImageReady);
            Assert.Equal(CameraStates.cameraIdle, camera.CameraState);
            int[,] image = (int[,])camera.ImageArray;
            CultureInfo.CurrentCulture = culture;
            // Light with filter 0: 1050 a second for each of the 4 binned pixels.
            Assert.InRange(CheckPositions(camera, image), seconds * 4200, seconds * 4200 * 1.3);
            object[,] variant = (object[,])camera.ImageArrayVariant;
            // The variant array must hold the same values; opposite corners are compared.
            Assert.Equal(image[9, 7], variant[9, 7]);
            Assert.Equal(image[0, 0], variant[0, 0]);

            Assert.Equal(seconds, camera.LastExposureDuration);
            // The CMOS start time carries four decimal places of seconds, the CCD's none, hence
            // the second's slack in the range below.
            string format = (id == Cmos) ? "yyyy-MM-ddTHH:mm:ss.ffff" : "yyyy-MM-ddTHH:mm:ss";
            DateTime start = DateTime.ParseExact(camera.LastExposureStartTime, format, CultureInfo.InvariantCulture);
            Assert.InRange(start, before.AddSeconds(-1), DateTime.UtcNow);
        }

        [Theory]
        [InlineData(Ccd)]
        [InlineData(Cmos)]
        public void StopKeepsTheImageAndAbortLeavesNone(uint id)
        {
            GXCamera camera = Camera(id);
            // A 5 s dark stopped after about 0.3 s keeps a readable image. Its signal of 14 to 30
            // fits 50 a second over the time it actually ran, not the 5 s asked.
            camera.StartExposure(5, false);
            Thread.Sleep(300);
            camera.StopExposure();
            Assert.True(camera.ImageReady);
            // A dark frame: 50 a second, for the 0.3 s that it ran.
            Assert.InRange(CheckPositions(camera, (int[,])camera.ImageArray), 14, 30);

            camera.StartExposure(5, true);
            Thread.Sleep(200);
            // Abort discards the frame: ImageReady stays false and ImageArray throws.
            camera.AbortExposure();
            Assert.False(camera.ImageReady);
            Assert.Throws<Exception>(() => camera.ImageArray);
            Assert.Equal(CameraStates.cameraIdle, camera.CameraState);
        }

        [Fact]
        public void StartExposureRefusesBadRequests()
        {
            GXCamera camera = Camera(Ccd, false);
            // BinX 5 is accepted while disconnected; once connected, StartExposure rejects it and
            // so does the setter.
            camera.BinX = 5; // not checked while disconnected
            camera.Connected = true;
            Assert.Throws<Exception>(() => camera.ImageArray);
            // The failed ImageArray read leaves its message in LastErrorString.
            Assert.Equal("Image not ready.", camera.LastErrorString);
            // Before any exposure there is no start time to report.
            Assert.Throws<InvalidOperationException>(() => camera.LastExposureStartTime);
            Assert.Equal("Invalid exposure duration.", Assert.Throws<Exception>(() => camera.StartExposure(-1, true)).Message);
            Assert.Equal("Invalid horizontal binning (XBin).", Assert.Throws<Exception>(() => camera.StartExposure(1, true)).Message);
            Assert.Equal("Invalid BinX value", Assert.Throws<Exception>(() => camera.BinX = 5).Message);
            camera.BinX = 2;
            // With bin 2 the 64-pixel chip has 32 binned columns, 0 to 31, so StartX 32 is past
            // the edge.
            camera.StartX = 32;
            Assert.Equal("Invalid subframe horizontal position (StartX).", Assert.Throws<Exception>(() => camera.StartExposure(1, true)).Message);
            camera.StartX = 10;
            // From StartX 10, 22 binned columns end exactly at 32; 23 overruns by one.
            camera.NumX = 23;
            Assert.Equal("Invalid subframe horizontal size (NumX).", Assert.Throws<Exception>(() => camera.StartExposure(1, true)).Message);
            camera.NumX = 22;
            // BinY is still 1, so all 48 rows count: StartY 40 fits, but 40 + 9 = 49 overruns by
            // one row.
            camera.StartY = 40;
            camera.NumY = 9;
            Assert.Equal("Invalid subframe vertical size (NumY).", Assert.Throws<Exception>(() => camera.StartExposure(1, true)).Message);
        }
    }
}
