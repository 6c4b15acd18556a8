using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ASCOM.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASCOM.RalvatroCCD.Tests
{
    /// <summary>
    /// Sets up the camera stand-in and the profile for a test, and disconnects whatever the test
    /// left connected.
    /// </summary>
    public abstract class Rig : IDisposable
    {
        public const string CameraDriverId = "ASCOM.RalvatroCCD.GXCamera";
        public const string WheelDriverId = "ASCOM.RalvatroCCD.GxFilterWheel";
        public const uint Ccd = 1001, Cmos = 2001;
        /// <summary>
        /// One temporary file serves the whole run, made when the class is first used; tests clear
        /// it rather than making new ones.
        /// </summary>
        private static readonly string LogPath = Path.GetTempFileName();
        private readonly List<GXCamera> cameras = new List<GXCamera>();
        private readonly List<GxFilterWheel> wheels = new List<GxFilterWheel>();

        public Rig()
        {
            Environment.SetEnvironmentVariable("GX_CAMERA_LOG", LogPath);
            Cameras("1001", "2001");
            ClearLog();
            ClearSettings("Camera", CameraDriverId);
            ClearSettings("FilterWheel", WheelDriverId);
        }

        /// <summary>
        /// Each argument is a comma-separated id list for one library, or "none" for no camera.
        /// </summary>
        public static void Cameras(string ccd, string cmos)
        {
            Environment.SetEnvironmentVariable("GX_CCD_CAMERAS", ccd);
            Environment.SetEnvironmentVariable("GX_CMOS_CAMERAS", cmos);
        }

        public static void ClearSettings(string deviceType, string driverId)
        {
            // Unregister deletes the driver's whole key, both its saved settings and its
            // description.
            using (Profile profile = new Profile { DeviceType = deviceType })
                profile.Unregister(driverId);
        }

        public static void Set(string name, string value, string deviceType = "Camera", string driverId = CameraDriverId)
        {
            using (Profile profile = new Profile { DeviceType = deviceType })
                profile.WriteValue(driverId, name, value);
        }

        public static string Get(string name, string deviceType = "Camera", string driverId = CameraDriverId)
        {
            using (Profile profile = new Profile { DeviceType = deviceType })
                return profile.GetValue(driverId, name, null);
        }

        /// <summary>A camera driver as a client creates it, with its saved id.</summary>
        public GXCamera Camera(uint id, bool connect = true)
        {
            // The id is saved before the driver is made, since GXCamera reads its settings when
            // constructed.
            Set("camera id", id.ToString());
            GXCamera camera = new GXCamera();
            cameras.Add(camera);
            if (connect) camera.Connected = true;
            return camera;
        }

        public GxFilterWheel Wheel(uint id)
        {
            // Unlike Camera, this does not connect, and the id goes under the filter wheel
            // driver's own key.
            Set("camera id", id.ToString(), "FilterWheel", WheelDriverId);
            GxFilterWheel wheel = new GxFilterWheel();
            wheels.Add(wheel);
            return wheel;
        }

        public static string[] Log()
        {
            return File.ReadAllLines(LogPath);
        }

        public static void ClearLog()
        {
            File.WriteAllText(LogPath, "");
        }

        public static void WaitFor(Func<bool> condition, double seconds = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // Fails the test once the limit has passed; otherwise the condition is checked
                // again every 20 ms.
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        public static void WaitForLog(string line, double seconds = 5)
        {
            // Matches a whole log line exactly, not a prefix.
            WaitFor(() => Log().Contains(line), seconds);
        }

        public void Dispose()
        {
            foreach (GXCamera camera in cameras)
            {
                // Abort comes before disconnecting, so any exposure still running is ended first.
                camera.AbortExposure();
                camera.Connected = false;
            }
            foreach (GxFilterWheel wheel in wheels) wheel.Connected = false;
            // Any camera left in CameraHandler fails the test.
            Assert.All(CameraHandler.Cameras.Cast<object>(), entry => Assert.Null(entry));
        }
    }
}
