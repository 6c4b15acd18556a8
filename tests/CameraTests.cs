using System;
using System.Linq;
using System.Threading;
using ASCOM.DeviceInterface;
using Xunit;

namespace ASCOM.RalvatroCCD.Tests
{
    public class CameraTests : Rig
    {
        [Theory]
        [InlineData(Ccd, typeof(CDriverCCDandETH))]
        [InlineData(Cmos, typeof(CDriverCMOS))]
        public void ConnectsThroughTheLibraryThatOpensTheCamera(uint id, Type driver)
        {
            GXCamera camera = Camera(id);
            Assert.True(camera.Connected);
            Assert.Equal(driver, camera.Driver.GetType());
            int i;
            // Connecting enters the camera in CameraHandler with CameraConnect set, and
            // disconnecting must remove the entry again, so FindId gives null afterwards.
            Assert.True(CameraHandler.FindId(id, out i).CameraConnect);
            camera.Connected = false;
            Assert.False(camera.Connected);
            Assert.Null(CameraHandler.FindId(id, out i));
        }

        [Fact]
        public void IdZeroTakesTheFirstCameraCcdLibraryFirst()
        {
            // With the CCD list 1005 then 1001 and a CMOS camera also present, id 0 resolves to
            // 1005, the first CCD-library entry, not the lowest id.
            Cameras("1005,1001", "2002");
            Assert.Equal(1005u, Camera(0).CameraId);
            // With no CCD camera listed, id 0 falls through to the CMOS list's first entry, 2002,
            // and so to the CMOS driver class.
            Cameras("none", "2002,2001");
            GXCamera camera = Camera(0);
            Assert.Equal(2002u, camera.CameraId);
            Assert.IsType<CDriverCMOS>(camera.Driver);
        }

        [Fact]
        public void UnknownIdIsNotReady()
        {
            // 1999 is in neither list, so connecting throws and Connected stays false.
            GXCamera camera = Camera(1999, false);
            DriverException e = Assert.Throws<DriverException>(() => camera.Connected = true);
            Assert.Equal("Camera not ready.", e.Message);
            Assert.False(camera.Connected);

            // Nor is the first camera when none is found, also after one was connected and released.
            CameraHandler.Cameras.Clear(); // as in a new process
            // A camera is connected and released first, so the id-0 lookup below must not reuse
            // it.
            Camera(Ccd).Connected = false;
            Cameras("none", "none");
            camera = Camera(0, false);
            Assert.Equal("Camera not ready.", Assert.Throws<DriverException>(() => camera.Connected = true).Message);
        }

        [Fact]
        public void CcdFactsComeFromTheCamera()
        {
            // Made without connecting, so these properties must throw NotConnectedException rather
            // than return defaults.
            GXCamera camera = Camera(Ccd, false);
            Assert.Throws<NotConnectedException>(() => camera.Description);
            Assert.Throws<NotConnectedException>(() => camera.CameraXSize);
            camera.Connected = true;
            Assert.Contains("Stand-in CCD camera", camera.Description);
            Assert.Equal("CCD 64x48", camera.SensorName);
            Assert.Equal(64, camera.CameraXSize);
            Assert.Equal(48, camera.CameraYSize);
            Assert.Equal(9.0, camera.PixelSizeX);
            Assert.Equal(4, camera.MaxBinY);
            Assert.True(camera.HasShutter);
            Assert.Equal(1.5, camera.ElectronsPerADU);
            Assert.Equal(0.001, camera.ExposureMin);
            Assert.Equal(3600, camera.ExposureMax);
            Assert.Equal(new object[] { "Normal", "Low noise", "Preview" }, camera.ReadoutModes.ToArray());
            Assert.False(camera.CanFastReadout);
            Assert.Equal("128", camera.Action("LineTime", ""));
            Assert.Equal(SensorType.Monochrome, camera.SensorType);
            // A monochrome sensor has no Bayer offset, so the property throws rather than giving
            // 0.
            Assert.Throws<PropertyNotImplementedException>(() => camera.BayerOffsetX);
            Assert.Equal(2, camera.InterfaceVersion);
        }

        [Fact]
        public void CmosFactsComeFromTheCamera()
        {
            GXCamera camera = Camera(Cmos);
            Assert.Contains("Stand-in CMOS camera", camera.Description);
            Assert.Equal(80, camera.CameraXSize);
            Assert.Equal(60, camera.CameraYSize);
            Assert.Equal(3.76, camera.PixelSizeY);
            Assert.Equal(SensorType.RGGB, camera.SensorType);
            Assert.Equal(1, camera.BayerOffsetX);
            Assert.Equal(0, camera.BayerOffsetY);
            Assert.False(camera.HasShutter);
        }

        /// <summary>
        /// Takes the last SetTemperature log line. Its third space-separated field is the setpoint,
        /// written with a decimal point, so it is parsed with the invariant culture.
        /// </summary>
        private static double LastSetTemperature()
        {
            string line = Log().Last(l => l.StartsWith("SetTemperature"));
            return double.Parse(line.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void CoolingRampsTheSetpointOneStepEveryTenSeconds()
        {
            // Saved before the camera is made, so the driver picks up 30 when it reads its
            // settings.
            Set("cooler speed", "30");
            GXCamera camera = Camera(Ccd);
            Assert.True(camera.CanSetCCDTemperature);
            Assert.True(camera.CanGetCoolerPower);
            camera.SetCCDTemperature = 0;
            Assert.True(camera.CoolerOn);
            // 30 degrees a minute is 5 degrees a step, starting from the chip's 20.
            WaitForLog("SetTemperature 1001 15.00");
            // One more second with still a single SetTemperature line shows the next step is not
            // sent early.
            Thread.Sleep(1000);
            Assert.Single(Log(), l => l.StartsWith("SetTemperature"));
            // The chip reading lies between the first step, 15, and just under the 20 it started
            // from.
            Assert.InRange(camera.CCDTemperature, 15, 19.5);
            Assert.True(camera.HeatSinkTemperature > 20);
            // Off ramps back toward the camera's own temperature, 22.
            camera.CoolerOn = false;
            Assert.False(camera.CoolerOn);
            // After switching off, a step above 19 arrives within WaitFor's five seconds: 15 plus
            // one 5-degree step is 20.
            WaitFor(() => LastSetTemperature() > 19);
        }

        [Fact]
        public void CleanTimerClearsTheSensorAndReadsThePower()
        {
            Set("cooler speed", "60");
            GXCamera camera = Camera(Ccd);
            camera.SetCCDTemperature = 10;
            Assert.Equal(0, camera.CoolerPower);
            ClearLog();
            // Waits up to 17 seconds for the clean timer's ClearSensor call. Only after that does
            // CoolerPower read between 1 and 100, instead of the 0 it gave right after the
            // setpoint was set.
            WaitForLog("ClearSensor 1001", 17);
            Assert.InRange(camera.CoolerPower, 1, 100);
        }

        [Fact]
        public void PairedPulsesKeepTheirSigns()
        {
            GXCamera camera = Camera(Ccd);
            Assert.True(camera.CanPulseGuide);
            // East 200 and south 300 sent together become one MoveTelescope call with +200 and
            // -300. North 150 with west 250 gives -250 and +150, so east and north count positive,
            // west and south negative.
            camera.PulseGuide(GuideDirections.guideEast, 200);
            camera.PulseGuide(GuideDirections.guideSouth, 300);
            Assert.True(camera.IsPulseGuiding);
            Assert.Contains("MoveTelescope 1001 200 -300", Log());
            camera.PulseGuide(GuideDirections.guideNorth, 150);
            camera.PulseGuide(GuideDirections.guideWest, 250);
            Assert.Contains("MoveTelescope 1001 -250 150", Log());
            // A pulse that nothing pairs within 50 ms goes alone.
            camera.PulseGuide(GuideDirections.guideSouth, 100);
            // The lone pulse is still pending when this is checked; IsPulseGuiding must fall back
            // to false once MoveTelescope 0 -100 has run.
            Assert.True(camera.IsPulseGuiding);
            WaitForLog("MoveTelescope 1001 0 -100");
            WaitFor(() => !camera.IsPulseGuiding);
        }

        [Fact]
        public void GainAndReadModeReachTheCameraBeforeEachExposure()
        {
            GXCamera cmos = Camera(Cmos);
            Assert.Equal(0, cmos.GainMin);
            Assert.Equal(100, cmos.GainMax);
            // SetGain goes to the camera at once. After the log is cleared, StartExposure must
            // send it again.
            cmos.Gain = 40;
            Assert.Equal(40, cmos.Gain);
            Assert.Contains("SetGain 2001 40", Log());
            ClearLog();
            cmos.StartExposure(0.01, true);
            Assert.Contains("SetGain 2001 40", Log());

            GXCamera ccd = Camera(Ccd);
            // The CCD has no gain, so reading it throws.
            Assert.Throws<PropertyNotImplementedException>(() => ccd.Gain);
            ccd.ReadoutMode = 1;
            // Three read mode names exist, so the valid values are 0 to 2 and 3 is refused.
            Assert.Throws<InvalidValueException>(() => ccd.ReadoutMode = 3);
            // Even a dark frame logs the read mode, 1x1 binning and preflash settings ahead of the
            // exposure.
            ccd.StartExposure(0.01, false);
            Assert.Contains("SetReadMode 1001 1", Log());
            Assert.Contains("SetBinning 1001 1 1", Log());
            Assert.Contains("SetPreflash 1001 0.00 1", Log());
            // FastReadout on the CCD selects read mode 2, the Preview entry.
            ccd.FastReadout = true;
            Assert.Equal(2, ccd.ReadoutMode);
        }
    }
}
