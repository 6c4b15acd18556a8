/*
 * Implements an ASCOM ICameraV2 camera that COM clients create, and passes its work to a
 * CDriverCCDandETH object that CameraHandler supplies on connect, with driver calls wrapped in
 * CameraDriverLock. Settings are kept in the ASCOM Profile. Connecting probes the camera's
 * capabilities, times the shutter, and restores heating, fan and cooler state. An exposure takes
 * one of three paths: CMOS drivers time themselves and are polled through ImageReady, other
 * drivers use ExposureTimer when the exposure is over 0.25 s, and shorter ones run synchronously.
 * Four timers handle the cooler ramp, exposure end, guide pulse pairing and idle sensor clearing,
 * and ExpLock, CoolerLock and ClrTimerLock guard the state they share with client calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using System.Timers;
using System.Globalization;
using System.ComponentModel;
using Microsoft.Win32;

using ASCOM;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;

namespace ASCOM.RalvatroCCD
{
    //
    // Your driver's DeviceID is ASCOM.RalvatroCCD.GXCamera
    //
    // The Guid attribute sets the CLSID for ASCOM.RalvatroCCD.GXCamera
    // The ClassInterface/None attribute prevents an empty interface called
    // _GXCamera from being created and used as the [default] interface
    //

    [Guid("5EABE773-70C7-4b25-BA69-5BD6528F417B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ServedClassName("RalvatroCCD GXCamera"),
     ProgId("ASCOM.RalvatroCCD.GXCamera")]
    [ComVisible(true)]
    public class GXCamera : ICameraV2
    {
        #region Communication with camera

        // USB and ethernet driver
        static string s_csDriverID = "ASCOM.RalvatroCCD.GXCamera";
        /// <summary>
        /// Text registered as the Profile description for s_csDriverID, and also returned as Name,
        /// as the first line of DriverInfo, and as the setup dialog title.
        /// </summary>
        static string s_csDriverDescription = "Allerel USB Camera 1";
        /// <summary>
        /// Profile value names; LoadSettings and SaveSettings read and write the same keys, so
        /// changing one means a value stored under the old key is no longer read.
        /// </summary>
        private const string csCameraId = "camera id";
        private const string csCoolerSpeed = "cooler speed";
        private const string csReadMode = "read mode";
        private const string csHeatingInt2 = "heating_int2";
        private const string csPreflash = "preflash";
        private const string csPreflashNumDelete = "preflash num delete";
        private const string csFanControl2 = "fan control int2";
        private const string csGain = "gain";

        /// <summary>
        /// 0 means no camera has been chosen; ConnectToCamera then takes the first camera
        /// CameraHandler reports and stores its ID here, and SaveSettings keeps it.
        /// </summary>
        public uint CameraId = 0;
        public bool CameraConnected = false;
        /// <summary>
        /// UInt32.MaxValue marks that no handle is held; a connect attempt sets CameraConnected
        /// from whether this changed.
        /// </summary>
        public uint CameraHandle = UInt32.MaxValue;
        /// <summary>
        /// Null until a connect succeeds and set back to null on disconnect; type tests against
        /// CDriverCMOS choose the exposure and download path.
        /// </summary>
        public CDriverCCDandETH Driver = null;
        /// <summary>
        /// Replaced on connect by the lock object in the CameraHandler entry for CameraId, so this
        /// instance and any other user of that entry serialize on one object; a fresh private
        /// object replaces it on disconnect.
        /// </summary>
        public Object CameraDriverLock = new Object();

        private CameraTimer CoolerTimer;
        private ExposureTimer ExpTimer;
        private CleanTimer ClrTimer;

        /// <summary>
        /// Seconds between cooler setpoint steps; OnCoolerTimerInternal acts at most once per
        /// period, although CoolerTimer ticks every 500 ms.
        /// </summary>
        private const float TempRegPeriod = 10f;
        // Settings variables
        private int ShutterOpenTime = 0;
        /// <summary>
        /// Measured in milliseconds by OnCameraConnected and added to dark exposures in
        /// StartExposure.
        /// </summary>
        private int ShutterCloseTime = 0;
        /// <summary>
        /// Set when the camera reports gbpReadPowerUtilization; the clean timer then refreshes
        /// PowerUtilization, and CoolerPower returns that cached value instead of querying.
        /// </summary>
        private bool ReadPowerUtilization = false;
        /// <summary>
        /// Set before most thrown errors and cleared when StartExposure passes validation;
        /// LastError throws while it is empty.
        /// </summary>
        public string LastErrorString = "";

        // Exposure related
        private int ReadMode = 0;
        /// <summary>
        /// Number of names in ReadModes, filled by OnCameraConnected; ReadMode is clamped below it.
        /// </summary>
        private int ReadModesCount = 0;
        private ArrayList ReadModes = new System.Collections.ArrayList(1);
        private float PowerUtilization = 0f;

        private UInt32 BinningX  = 1;
        private UInt32 BinningY  = 1;
        /// <summary>
        /// Requested subframe origin and size in binned pixels, counted from the top left; a width
        /// or depth of 0 is replaced by the full chip size on connect or at exposure start.
        /// </summary>
        private Int32 ImageX = 0; // Pixels
        private Int32 ImageY = 0;
        private Int32 ImageW = 0;
        private Int32 ImageD = 0;

        // Cooler related
        private double CameraWishTemperature = 0;
        /// <summary>
        /// The setpoint last sent to the camera, moved toward CameraWishTemperature in steps by the
        /// cooler timer.
        /// </summary>
        private double ActSetTemperature = 0;
        /// <summary>
        /// Ramp speed in degrees per minute: each 10 s period moves the setpoint by TemperatureStep
        /// / 60 * 10, so the default 5 gives about 0.83 degrees per step.
        /// </summary>
        private double TemperatureStep = 5;
        private bool CoolerIsOn = false;
        /// <summary>
        /// Int32.MaxValue means no stored value; OnCameraConnected and the setup dialog clamp it to
        /// FanControlMax, so an unset fan starts at the camera's maximum.
        /// </summary>
        private Int32 FanControl = Int32.MaxValue;
        private Int32 FanControlMax = 1;
        /// <summary>
        /// Earliest timer signal time at which the cooler may take its next step; setting it to now
        /// lets the next 500 ms tick act.
        /// </summary>
        private DateTime CoolerNextControlTime = DateTime.Now;
        private Object CoolerLock = new Object();

        // HEATING
        private Int32 Heating = Int32.MaxValue;

        // TIMER
        private Object ClrTimerLock = new Object();
        /// <summary>
        /// Non-zero while a clean timer handler is running; a tick that finds it set returns at
        /// once, so sensor clears never overlap.
        /// </summary>
        private Int32 ClrTimerCounter = 0;

        // CAMERA CONTROL
        private bool ExpInProgress = false;
        /// <summary>
        /// Set when a finished CMOS image has not yet been read; ImageArray downloads it on its
        /// next access.
        /// </summary>
        private bool DownloadNewImage = false;
        /// <summary>
        /// True only while the synchronous short-exposure path is blocked in _GetImageExposure;
        /// during that time CameraState reports download and AbortExposure refuses.
        /// </summary>
        private bool ShortExpInProgress = false;
        private bool DownloadInProgress = false;
        private bool ExpStartInProgress = false;
        private bool ExpUseShutter = false;
        /// <summary>
        /// Shutter flag of the exposure begun through _BeginExposure, passed again to _EndExposure
        /// by the timer, StopExposure and AbortExposure.
        /// </summary>
        private Byte LastExpUseShutter = 0;
        private Object ExpLock = new Object();

        // NEW
        private string ExpStartTime = "";
        /// <summary>
        /// Seconds requested, plus the measured shutter open and close time for dark frames on
        /// cameras without ReadBeforeClose.
        /// </summary>
        private double ExpDuration = 0.0;
        /// <summary>
        /// Element count of ImageData; driver calls receive twice this value as the byte size of
        /// the ushort buffer.
        /// </summary>
        private UInt32 ImageDataSize = 0;
        /// <summary>
        /// Subframe snapshot taken at StartExposure, so later StartX or NumX changes don't affect
        /// the exposure being read; ImageDataY is in the camera's bottom-up row order, and an
        /// ImageDataW of 0 means there is no image.
        /// </summary>
        private Int32 ImageDataX = 0;
        private Int32 ImageDataY = 0;
        private Int32 ImageDataW = 0;
        private Int32 ImageDataD = 0;
        /// <summary>
        /// Camera-reported flag; when it is set, dark exposures are not lengthened by the shutter
        /// time.
        /// </summary>
        private bool ReadBeforeClose = false;
        private bool AbleToPreflash = false;
        private bool AbleToHeating = false;
        private int MaxHeatingValue = 100;
        private bool AbleToCool = false;
        private bool AbleToFan = false;
        private bool AbleToGuide = false;
        private bool AbleToGain = false;
        private UInt32 CameraGainMax = 0;
        private UInt32 CameraActGain = 0;
        private double Preflash = 0.0;
        private Int32 PreflashNumDelete = 1;

        /// <summary>
        /// Raw pixel rows as the camera delivers them, bottom row first; the array is reallocated
        /// only when the element count changes.
        /// </summary>
        private ushort[] ImageData;
        private Object[,] ImageDataVariant;
        /// <summary>
        /// Only ever 0 while LoadImageFromCamera is reading and 100 after it finishes.
        /// </summary>
        private Int16 DownloadProgress = 0;

        // Guide timer properties;
        private GuideTimer GTimer;
        /// <summary>
        /// A north/south or east/west pulse held for up to one GTimer interval, so it can be sent
        /// together with a pulse on the other axis; durations are signed, with east and north
        /// positive.
        /// </summary>
        private Boolean RAWaiting = false;
        private Boolean DecWaiting = false;
        private Int32 RADurationMs = 0;
        private Int32 DecDurationMs = 0;


        /// <summary>
        /// Settings load before any timer exists; the timers are only created here, and the
        /// connect, exposure, guide and temperature code start them.
        /// </summary>
        public GXCamera()
        {
            LoadSettings();

            lock (CoolerLock)
            {
                CoolerTimer = new CameraTimer();
                CoolerTimer.OwningCamera = this;
                // Ticks every 500 ms, but a tick acts only after CoolerNextControlTime has passed,
                // so steps happen about every TempRegPeriod seconds.
                CoolerTimer.Interval = 500;
                CoolerTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCoolerTimer);

                // Its Interval is set for each exposure in StartExposure; OnExpTimerInternal stops
                // it on the first tick that finds an exposure running.
                ExpTimer = new ExposureTimer();
                ExpTimer.OwningCamera = this;
                ExpTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnExpTimer);
                ExpTimer.AutoReset = true;

                GTimer = new GuideTimer();
                GTimer.OwningCamera = this;
                // 50 ms is how long a lone guide pulse waits for a partner pulse on the other
                // axis.
                GTimer.Interval = 50;
                GTimer.AutoReset = true;
                GTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnGuideTimer);

                ClrTimer = new CleanTimer();
                ClrTimer.OwningCamera = this;
                // Clears the idle sensor every 15 s; it is stopped while an exposure runs and
                // started again afterwards.
                ClrTimer.Interval = 15000;
                ClrTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCleanTimer);
            }
        }

        /// <summary>
        /// Each key is parsed on its own, so a value that fails to parse falls back to its own
        /// default without affecting the others.
        /// </summary>
        public void LoadSettings()
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "Camera";
                try { CameraId = UInt32.Parse(driverProfile.GetValue(s_csDriverID, csCameraId, "")); }
                catch { CameraId = 0; }

                try { TemperatureStep = double.Parse(driverProfile.GetValue(s_csDriverID, csCoolerSpeed, "")); }
                catch { TemperatureStep = 5.0; }
                // A zero speed would never move the setpoint and a negative one would move it the
                // wrong way, so both are reset to the default.
                if (TemperatureStep <= 0) TemperatureStep = 5.0;

                try { ReadMode = Int32.Parse(driverProfile.GetValue(s_csDriverID, csReadMode, "")); }
                catch { ReadMode = 0; }

                try { Heating = Int32.Parse(driverProfile.GetValue(s_csDriverID, csHeatingInt2, "")); }
                catch { Heating = Int32.MaxValue; }

                try { Preflash = Double.Parse(driverProfile.GetValue(s_csDriverID, csPreflash, "")); }
                catch { Preflash = 0; }

                try { PreflashNumDelete = Int32.Parse(driverProfile.GetValue(s_csDriverID, csPreflashNumDelete, "")); }
                catch { PreflashNumDelete = 1; }

                try { CameraActGain = UInt32.Parse(driverProfile.GetValue(s_csDriverID, csGain, "")); }
                catch { CameraActGain = 0; }

                try { FanControl = Int32.Parse(driverProfile.GetValue(s_csDriverID, csFanControl2, "")); }
                catch { FanControl = Int32.MaxValue; }
            }
        }

        /// <summary>
        /// Values are written with the current culture's ToString, which matches the
        /// culture-dependent Parse calls in LoadSettings.
        /// </summary>
        public void SaveSettings()
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "Camera";
                driverProfile.WriteValue(s_csDriverID, csCameraId, CameraId.ToString());
                driverProfile.WriteValue(s_csDriverID, csCoolerSpeed, TemperatureStep.ToString());
                driverProfile.WriteValue(s_csDriverID, csReadMode, ReadMode.ToString());
                driverProfile.WriteValue(s_csDriverID, csHeatingInt2, Heating.ToString());
                driverProfile.WriteValue(s_csDriverID, csPreflash, Preflash.ToString());
                driverProfile.WriteValue(s_csDriverID, csPreflashNumDelete, PreflashNumDelete.ToString());
                driverProfile.WriteValue(s_csDriverID, csGain, CameraActGain.ToString());
                driverProfile.WriteValue(s_csDriverID, csFanControl2, FanControl.ToString());
            }
        }

        /// <summary>
        /// Used by both the COM register and the COM unregister hook.
        /// </summary>
        public static void RegUnregASCOM(bool bRegister)
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "Camera";
                if (bRegister)
                    driverProfile.Register(s_csDriverID, s_csDriverDescription);
                else
                    driverProfile.Unregister(s_csDriverID);
            }
        }

        /// <summary>
        /// Runs during COM registration of the assembly and registers the filter wheel driver's
        /// Profile entry along with the camera's.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterASCOM(Type t)
        {
            RegUnregASCOM(true);
            GxFilterWheel.RegUnregASCOM(true);
        }


        [ComUnregisterFunction]
        public static void UnregisterASCOM(Type t)
        {
            RegUnregASCOM(false);
            GxFilterWheel.RegUnregASCOM(false);
        }

        /// <summary>
        /// The four wrappers hold CameraDriverLock around the driver query; callers treat a zero
        /// return as failure and then ignore the out value.
        /// </summary>
        public byte GetBooleanParameter(UInt32 Handle, UInt32 Index, out Byte Value)
        {
            lock (CameraDriverLock)
            {
                return Driver._GetBooleanParameter(Handle, Index, out Value);
            }
        }

        public byte GetStringParameter(UInt32 Handle, UInt32 Index, Int32 String_HIGH, StringBuilder String)
        {
            lock (CameraDriverLock)
            {
                return Driver._GetStringParameter(Handle, Index, String_HIGH, String);
            }
        }

        public byte GetIntegerParameter(UInt32 Handle, UInt32 Index, out UInt32 Value)
        {
            lock (CameraDriverLock)
            {
                return Driver._GetIntegerParameter(Handle, Index, out Value);
            }
        }

        public byte GetValue(UInt32 Handle, UInt32 Index, out float Value)
        {
            lock (CameraDriverLock)
            {
                return Driver._GetValue(Handle, Index, out Value);
            }
        }


        // COOLER TIMER

        private static void OnCoolerTimer(Object source, ElapsedEventArgs e)
        {
            // The handler is static and finds the camera through the OwningCamera field of the
            // timer subclass.
            CameraTimer ct = (CameraTimer)source;
            ct.OwningCamera.OnCoolerTimerInternal(e);
        }

        /// <summary>
        /// Runs on a timer thread under CoolerLock. Each control step moves ActSetTemperature by
        /// TemperatureStep/60*10 toward CameraWishTemperature, clamps it at the target and stops
        /// the timer there, and sends the setpoint only when the camera can cool. Example: with
        /// setpoint -5, target -10 and speed 6, one step gives -6; a step that would go past -10 is
        /// clamped to -10.
        /// </summary>
        private void OnCoolerTimerInternal(ElapsedEventArgs e)
        {
            lock (CoolerLock)
            {
                // The comparison is strict, so a tick that falls exactly on the control time waits
                // for the next tick.
                if (CameraConnected && (DateTime.Compare(CoolerNextControlTime, e.SignalTime) < 0))
                {
                    if (ActSetTemperature < CameraWishTemperature)
                    {
                        ActSetTemperature += (TemperatureStep / 60.0  * TempRegPeriod);
                        if (ActSetTemperature > CameraWishTemperature)
                        {
                            ActSetTemperature = CameraWishTemperature;
                            CoolerTimer.Stop();
                        }
                        if (AbleToCool)
                        {
                            lock (CameraDriverLock) { Driver._SetTemperature(CameraHandle, (float)ActSetTemperature); }
                        }
                    }
                    else if (ActSetTemperature > CameraWishTemperature)
                    {
                        ActSetTemperature -= (TemperatureStep / 60.0 * TempRegPeriod);
                        if (ActSetTemperature < CameraWishTemperature)
                        {
                            ActSetTemperature = CameraWishTemperature;
                            CoolerTimer.Stop();
                        }
                        if (AbleToCool)
                        {
                            lock (CameraDriverLock) { Driver._SetTemperature(CameraHandle, (float)ActSetTemperature); }
                        }
                    }
                    // The next step is timed from this tick's signal time, so late ticks don't
                    // produce a burst of catch-up steps.
                    CoolerNextControlTime = e.SignalTime.AddSeconds(TempRegPeriod);
                }
            }
        }
        #endregion

        #region ICameraV2 implementation

        // ID of connected camera - it will be located by camera ID not by the locator, because one camera
        // could be used two ways (USB, ETHERNET) at the same time


        //    NOTE: ---- THE CAMERA MUST BE CONNECTED WHEN THESE ARE USED ----
        public String Description
        {
            // Joins manufacturer and camera description as "maker, model" and drops the comma when
            // the description is empty; if either read fails it throws NotConnectedException. The
            // limit of 255 fits the 256-character builder.
            get
            {
                StringBuilder Info = new StringBuilder(256);
                String Description;
                if ((CameraConnected) && (GetStringParameter(CameraHandle, Drivers.gspManufacturer, 255, Info) != 0))
                {
                    Description = Info.ToString().Trim();
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
                if ((CameraConnected) && (GetStringParameter(CameraHandle, Drivers.gspCameraDescription, 255, Info) != 0))
                {
                    String CameraDescription = Info.ToString().Trim();
                    if (CameraDescription.Length > 0) Description += ", " + CameraDescription;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
                return Description;
            }
        }

        /// <summary>
        /// Checks run in a set order: download states first, then an exposure check that polls
        /// ImageReady, and only when idle a live connection check.
        /// </summary>
        public CameraStates CameraState
        {
            get
            {
                if (!CameraConnected)
                {
                    return CameraStates.cameraError;
                }
                if (DownloadInProgress)
                {
                    return CameraStates.cameraDownload;
                }
                if (ShortExpInProgress)
                {
                    return CameraStates.cameraDownload;
                }
                if (ExpInProgress)
                {
                    // Read for its side effect: for CMOS drivers ImageReady clears ExpInProgress
                    // and marks DownloadNewImage once the camera holds the image, so the second
                    // test sees idle.
                    _ = ImageReady;
                    if (ExpInProgress) return CameraStates.cameraExposing; else return CameraStates.cameraIdle;
                }
                Byte Value;
                // A failed query and a false answer both count as a lost link; the camera is
                // released and the state reports error.
                if ((GetBooleanParameter(CameraHandle, Drivers.gbpConnected, out Value) == 0) || (Value == 0))
                {
                    SetCameraConnect(false);
                    LastErrorString = "Connection to camera failed.";
                    return CameraStates.cameraError;
                }
                return CameraStates.cameraIdle ;
            }
        }

        /// <summary>
        /// Reading Connected polls the camera, so a lost link is noticed and cleaned up here.
        /// </summary>
        public Boolean  Connected
        {
            get
            {
                if (CameraConnected)
                {
                    Byte Value;
                    if ((GetBooleanParameter(CameraHandle, Drivers.gbpConnected, out Value) == 0) || (Value == 0))
                    {
                        SetCameraConnect(false);
                        LastErrorString = "Connection to camera failed.";
                    }
                }
                return CameraConnected;
            }
            set
            {
                SetCameraConnect(value);
            }
        }

        /// <summary>
        /// Connecting while already connected, or disconnecting while not connected, does nothing.
        /// A failed connect throws DriverException and leaves CameraConnected false; a disconnect
        /// releases the camera through CameraHandler, drops Driver and stops the cooler and clean
        /// timers.
        /// </summary>
        public void SetCameraConnect(Boolean value)
        {
            if ((!CameraConnected) & (value))
            {
                if (!ConnectToCamera())
                {
                    LastErrorString = "Camera not ready.";
                    throw new DriverException("Camera not ready.");
                }
            }
            else if ((CameraConnected) && (!value))
            {
                lock (CameraDriverLock)
                {
                    // Handle and driver are reset inside the lock, so other holders of
                    // CameraDriverLock see both change together.
                    CameraHandler.DisconnectCamera(CameraId, true, false);
                    CameraHandle = UInt32.MaxValue;
                    Driver = null;
                }
                CameraConnected = false;
                // Swaps CameraDriverLock back to a private object and stops the cooler and clean
                // timers.
                OnCameraDisconnected();
            }
        }


        public Int32 CameraXSize
        {
            get
            {
                UInt32 Value;
                // Full unbinned chip width from the camera.
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipChipW, out Value) != 0))
                {
                    return (Int32)Value;
                }
                else throw new NotConnectedException();
            }
        }

        public Int32 CameraYSize
        {
            get
            {
                UInt32 Value;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipChipD, out Value) != 0))
                {
                    return (Int32)Value;
                }
                else throw new NotConnectedException();
            }
        }

        public Double ElectronsPerADU
        {
            get
            {
                if (!CameraConnected)
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
                Single Value;
                // The gvADCGain value is returned as read; a failed read throws a plain Exception,
                // not NotConnectedException.
                if (GetValue(CameraHandle, Drivers.gvADCGain, out Value) == 0)
                {
                    LastErrorString = "ElectronsPerADU is not available.";
                    throw new Exception(LastErrorString);
                }
                return Value;

            }
        }

        public Double FullWellCapacity
        {
            get { throw new ASCOM.MethodNotImplementedException("FullWellCapacity"); }
        }

        public Boolean HasShutter
        {
            get
            {
                Byte Value;
                // A failed query is reported as not connected, not as an absent shutter.
                if ((CameraConnected) && (GetBooleanParameter(CameraHandle, Drivers.gbpShutter, out Value) != 0))
                {
                    return (Value != 0);
                }
            else throw new NotConnectedException();
            }
        }

        public String LastError
        {
            get
            {
                // Throws when no error is recorded instead of returning an empty string.
                if (LastErrorString == "") throw new Exception("No error.");
                return LastErrorString;
            }
        }

        public Int32 MaxADU
        {
            get
            {
                // ImageData holds ushort pixels, so the largest value is 65535.
                return 65535;
            }
        }

        public Boolean CanAbortExposure
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns quietly when nothing is exposing and refuses during a synchronous short
        /// exposure. CMOS drivers are told to abort inside ExpLock; other drivers have their timer
        /// stopped and the exposure ended after the lock is released. In both cases the image is
        /// discarded and the clean timer resumes.
        /// </summary>
        public void AbortExposure()
        {
            lock (ExpLock)
            {
                if (!ExpInProgress)
                {
                    return;
                }
                if (ShortExpInProgress)
                {
                    LastErrorString = "Unable to abort exposure. Image download is in progress.";
                    throw new Exception("Unable to abort exposure. Image download is in progress.");
                }
                // The CMOS abort is done inside ExpLock, so ImageReady and ImageArray see the
                // driver abort and the cleared size together.
                if (Driver is CDriverCMOS)
                {
                    lock (CameraDriverLock) { Driver._AbortExposure(CameraHandle, 0); }
                }
                ExpInProgress = false;
                // With no image size left, ImageReady and ImageArray report no image.
                ImageDataW = 0;
            }
            // By now ExpInProgress is false, so an exposure timer tick that arrives during this
            // block leaves at its first check.
            if (!(Driver is CDriverCMOS))
            {
                ExpTimer.Stop();
                // Same call as the exposure timer and StopExposure make, but with 1 as the last
                // argument instead of 0, and no download follows.
                lock (CameraDriverLock) { Driver._EndExposure(CameraHandle, LastExpUseShutter, 1); }
            }
            lock (ClrTimerLock)
            {
                ClrTimer.Start();
            }
        }

        public Boolean CanStopExposure
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Unlike AbortExposure, this keeps the image: CMOS drivers end early and the image is
        /// marked for ImageArray to download, while other drivers are ended and read here at once.
        /// A synchronous short exposure is already finishing, so the call just returns.
        /// </summary>
        public void StopExposure()
        {
            if (!CameraConnected)
            {
                LastErrorString = "Camera not connected.";
                throw new NotConnectedException();
            }
            lock (ExpLock)
            {
                if (!ExpInProgress)
                {
                    return;
                }
                if (ShortExpInProgress)
                {
                    return;
                }

                if (Driver is CDriverCMOS)
                {
                    // The last argument is 1 here where AbortExposure passes 0; DownloadNewImage
                    // lets ImageArray fetch the partial image.
                    lock (CameraDriverLock) { Driver._AbortExposure(CameraHandle, 1); }
                    DownloadNewImage = true;
                }
                else
                {
                    ExpTimer.Stop();
                    lock (CameraDriverLock) { Driver._EndExposure(CameraHandle, LastExpUseShutter, 0); }
                    // Runs inside ExpLock, so CameraState and ImageArray wait until the download
                    // ends.
                    LoadImageFromCamera();
                }
                ExpInProgress = false;
            }
            lock (ClrTimerLock)
            {
                ClrTimer.Start();
            }
        }

        public Double LastExposureDuration
        {
            get
            {
                // ExpDuration includes any shutter time that StartExposure added.
                if (ExpStartTime == "") throw new Exception("Exposure not started.");
                return ExpDuration;
            }
        }

        public String LastExposureStartTime
        {
            get
            {
                // UTC start time in "yyyy-MM-ddTHH:mm:ss" form, replaced by the GPS time stamp for
                // CMOS cameras that report one.
                if (ExpStartTime == "") throw new InvalidOperationException("Exposure not started.");
                return ExpStartTime;
            }
        }

        /// <summary>
        /// Validates binning and subframe against the live camera, snapshots the subframe, sends
        /// gain, filter, preflash, binning and read mode to the driver, then starts one of three
        /// exposure paths. Validation failures throw before any image field changes.
        /// </summary>
        public void StartExposure(Double Duration, Boolean Light)
        {
            if (Duration < 0.0)
            {
                LastErrorString = "Invalid exposure duration.";
                throw new Exception("Invalid exposure duration.");
            }

            if (!CameraConnected)
            {
                LastErrorString = "Camera not connect.";
                throw new NotConnectedException();
            }

            Byte B;
            if ((GetBooleanParameter(CameraHandle, Drivers.gbpConnected, out B) == 0) || (B == 0))
            {
                SetCameraConnect(false);
                LastErrorString = "Connection to camera failed.";
                throw new Exception("Connection to camera failed.");
            }
            UInt32 ChipWidth, ChipHeight, BinMax;
            // Binning is checked again here because BinX and BinY check their maximum only while
            // connected.
            GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningX, out BinMax);
            if (BinningX > BinMax)
            {
                LastErrorString = "Invalid horizontal binning (XBin).";
                throw new Exception("Invalid horizontal binning (XBin).");
            }
            GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningY, out BinMax);
            if (BinningY > BinMax)
            {
                LastErrorString = "Invalid vertical binning (YBin).";
                throw new Exception("Invalid vertical binning (YBin).");
            }
            GetIntegerParameter(CameraHandle, Drivers.gipChipW, out ChipWidth);
            GetIntegerParameter(CameraHandle, Drivers.gipChipD, out ChipHeight);
            // A NumX or NumY still unset defaults to the full unbinned chip size.
            if (ImageW == 0) ImageW = (Int32)ChipWidth;
            if (ImageD == 0) ImageD = (Int32)ChipHeight;
            // Position checks use unbinned pixels: StartX times BinX must land inside the chip.
            // Example: with width 3000 and BinX 2, StartX 1500 gives 3000 and is rejected, while
            // 1499 passes.
            if ((ImageX < 0) || (ImageX * BinningX >= ChipWidth))
            {
                LastErrorString = "Invalid subframe horizontal position (StartX).";
                throw new Exception("Invalid subframe horizontal position (StartX).");
            }
            if ((ImageY < 0) || (ImageY * BinningY >= ChipHeight))
            {
                LastErrorString = "Invalid subframe vertiical position (StartY).";
                throw new Exception("Invalid subframe vertiical position (StartY).");
            }
            // The far edge may touch the chip edge but not pass it: with width 3000 and BinX 2,
            // StartX 100 and NumX 1400 give 1500 * 2 = 3000, which is accepted, while NumX 1401 is
            // rejected.
            if ((ImageX + ImageW) * BinningX > ChipWidth)
            {
                LastErrorString = "Invalid subframe horizontal size (NumX).";
                throw new Exception("Invalid subframe horizontal size (NumX).");
            }
            if ((ImageY + ImageD) * BinningY > ChipHeight)
            {
                LastErrorString = "Invalid subframe vertical size (NumY).";
                throw new Exception("Invalid subframe vertical size (NumY).");
            }
            // Cleared here, so after a valid start LastError throws "No error.".
            LastErrorString = "";

            ImageDataX = ImageX;
            ImageDataY = ImageY;
            ImageDataW = ImageW;
            ImageDataD = ImageD;
            // The camera counts rows from the bottom, so the top-left StartY becomes a bottom
            // offset in binned rows. Example: height 2000, BinY 2, StartY 100 and NumY 300 give
            // 1000 - 100 - 300 = 600.
            ImageDataY = (Int32)(ChipHeight / BinningY) - ImageDataY - ImageDataD;

            // The buffer is kept between exposures of equal size, so repeated frames don't
            // allocate.
            UInt32 NewSize = (UInt32)(ImageDataW * ImageDataD);
            if (ImageDataSize != NewSize) ImageData = new ushort[NewSize];
            ImageDataSize = NewSize;
            ExpDuration = Duration;
            ExpUseShutter = Light;

            // All settings are sent before every exposure, so dialog and property changes made
            // while disconnected still take effect on the next frame.
            lock (CameraDriverLock)
            {
                if (AbleToGain)
                {
                    Driver._SetGain(CameraHandle, CameraActGain);
                }

                // The filter position is sent only for light frames, and only when CameraHandler
                // reports a wheel position for this camera ID.
                if (Light)
                {
                    Int16 fwpos;
                    if (CameraHandler.GetFilterWheel(CameraId, out fwpos))
                    {
                        Driver._SetFilter(CameraHandle, (UInt32)fwpos);
                    }
                }
                if (AbleToPreflash)
                {
                    Driver._SetPreflash(CameraHandle, Preflash, (UInt32)PreflashNumDelete);
                }

                Driver._SetBinning(CameraHandle, BinningX, BinningY);
                Driver._SetReadMode(CameraHandle, ReadMode);
            }



            // The start time is taken after the settings are sent, just before the exposure
            // begins.
            ExpStartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

            // Dark frames on cameras without ReadBeforeClose are lengthened by the measured
            // shutter time. Example: an open time of 120 ms and a close time of 80 ms turn 2 s
            // into 2.2 s.
            if ((!ExpUseShutter) && (!ReadBeforeClose)) ExpDuration += (ShutterCloseTime + ShutterOpenTime) / 1000.0;

            // CMOS drivers time the exposure themselves; its end is found by polling ImageReady,
            // which CameraState also does.
            if (Driver is CDriverCMOS)
            {
                lock (ClrTimerLock) { ClrTimer.Stop(); }
                // ExpInProgress is set before the driver call, so a clean timer tick, which checks
                // the flag under ExpLock, skips clearing once the exposure has started.
                lock (ExpLock) { ExpInProgress = true; }
                lock (CameraDriverLock) { Driver._StartExposure(CameraHandle, ExpDuration, (Byte)(ExpUseShutter ? 1 : 0), ImageDataX, ImageDataY, ImageDataW, ImageDataD); }
            }
            else if (ExpDuration > 0.25)
            {
                // The timer interval is the exposure in milliseconds, including any shutter
                // extension; for example 2.2 s gives 2200.
                ExpTimer.Interval = (int)(ExpDuration * 1000);
                lock (ClrTimerLock) { ClrTimer.Stop(); }
                lock (ExpLock) { ExpInProgress = true;  }
                lock (CameraDriverLock)
                {
                    LastExpUseShutter = (ExpUseShutter ? (Byte)(1) : (Byte)(0));
                    Driver._BeginExposure(CameraHandle, LastExpUseShutter);
                }
                // The timer starts after _BeginExposure returns, so the interval counts from the
                // actual start.
                ExpTimer.Start();
            }
            else
            {
                // At 0.25 s or less the whole exposure and readout run synchronously on the
                // calling thread through _GetImageExposure, so StartExposure returns with the
                // image already in ImageData.
                lock (ExpLock)
                {
                    ExpInProgress = true;
                    ShortExpInProgress = true;
                }
                lock (ClrTimerLock) { ClrTimer.Stop(); }
                lock (CameraDriverLock) { Driver._GetImageExposure(CameraHandle, ExpDuration, (Byte)(ExpUseShutter ? 1 : 0), ImageDataX, ImageDataY, ImageDataW, ImageDataD, ImageDataSize * 2, ImageData); }
                lock (ExpLock)
                {
                    ExpInProgress = false;
                    ShortExpInProgress = false;
                }
                // ImageReady reads true right away, because ExpInProgress is false and ImageDataW
                // is set.
                lock (ClrTimerLock) { ClrTimer.Start(); }
            }
        }

		// CLEAN TIMER
        private static void OnCleanTimer(Object source, ElapsedEventArgs e)
        {
            // Same static dispatch through OwningCamera as the cooler timer.
            CleanTimer ct = (CleanTimer)source;
            ct.OwningCamera.OnCleanTimerInternal(e);
        }

        /// <summary>
        /// Clears the sensor between exposures and refreshes the cached cooler power when the
        /// camera supports it. The counter check under ClrTimerLock keeps a second tick from
        /// running while the first one still waits for the locks.
        /// </summary>
        private void OnCleanTimerInternal(ElapsedEventArgs e)
        {
            lock (ClrTimerLock)
            {
                if (ClrTimerCounter > 0) { return; }
                ClrTimerCounter++;
            }
            // ExpLock is taken before CameraDriverLock, the same order StopExposure and
            // OnExpTimerInternal use, and ExpInProgress is checked while both are held, so a clear
            // never lands inside an exposure.
            lock (ExpLock)
            {
                lock (CameraDriverLock)
                {
                    if (ExpInProgress)
                    {
                        // The counter must be restored on this early return too, or every later
                        // tick would return at the first check.
                        lock (ClrTimerLock) { ClrTimerCounter--; }                      
                        return;
                    }
                    Driver._ClearSensor(CameraHandle);
                    if (ReadPowerUtilization)
                    {
                        Driver._ReadPowerUtilization(CameraHandle, out PowerUtilization);
                    }
                }
            }
            lock(ClrTimerLock) { ClrTimerCounter--; }
        }


        // EXPOSURE TIMER

        private static void OnExpTimer(Object source, ElapsedEventArgs e)
        {
            ExposureTimer et = (ExposureTimer)source;
            et.OwningCamera.OnExpTimerInternal(e);
        }

        /// <summary>
        /// Ends a timed non-CMOS exposure and reads the image. The ExpInProgress check drops a tick
        /// that arrives after AbortExposure or StopExposure has already ended the exposure.
        /// </summary>
        private void OnExpTimerInternal(ElapsedEventArgs e)
        {
            lock (ExpLock)
            {
                if (!ExpInProgress) return;
                // Stopped first so that AutoReset can't fire a second end.
                ExpTimer.Stop();
                lock (CameraDriverLock)
                {
                    Driver._EndExposure(CameraHandle, LastExpUseShutter, 0);
                }
                LoadImageFromCamera();
                ExpInProgress = false;
            }
        }

        /// <summary>
        /// Reads the finished image into ImageData while holding CameraDriverLock: CMOS drivers
        /// fill the whole buffer, and other drivers read the snapshot subframe. It clears
        /// DownloadNewImage and restarts the clean timer afterwards.
        /// </summary>
        private void LoadImageFromCamera()
        {
            lock (CameraDriverLock)
            {
                DownloadInProgress = true;
                DownloadProgress = 0;
                DownloadNewImage = false;

                if (Driver is CDriverCMOS)
                {
                    Driver._ReadImage(CameraHandle, ImageDataSize * 2, ImageData);
                    Byte V = 0;
                    // GPS cameras replace ExpStartTime with the camera's own stamp, giving seconds
                    // to four decimals; for example 7.5 s becomes "07.5000".
                    if ((GetBooleanParameter(CameraHandle, Drivers.gbpGPS, out V) != 0) && (V != 0))
                    {
                        Int32 year, month, day, hour, minute;
                        double second;
                        if (Driver._GetImageTimeStamp(CameraHandle, out year, out month, out day, out hour, out minute, out second) != 0)
                        {
                            ExpStartTime = year.ToString("0000") + "-" + month.ToString("00") + "-" + day.ToString("00") +
                               "T" + hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00.0000", CultureInfo.InvariantCulture);
                        }
                    }                   
                }
                else
                {
                    // Non-CMOS drivers receive the subframe here instead of at exposure start.
                    Driver._GetImage(CameraHandle, ImageDataX, ImageDataY, ImageDataW, ImageDataD, ImageDataSize * 2, ImageData);
                }

                DownloadInProgress = false;
                DownloadProgress = 100;
            }

            lock (ClrTimerLock)
            {
                ClrTimer.Start(); 
            }
        }


        /// <summary>
        /// For CMOS drivers this asks the camera and, on success, ends the exposure and flags the
        /// image for download, so reading it changes state. Other drivers are ready when a size is
        /// set and no exposure runs. An ImageDataW of 0, meaning never exposed or aborted, always
        /// reads false.
        /// </summary>
        public Boolean ImageReady
        {
        get
            {
                if (Driver is CDriverCMOS)
                {
                    if (ImageDataW == 0)
                    {
                        return false;
                    }
                    byte Value = 0;
                    lock (CameraDriverLock)
                    {
                        // A failed query counts as not ready.
                        if ((Driver._ImageReady(CameraHandle, out Value) != 0) && (Value != 0))
                        {
                            ExpInProgress = false;
                            DownloadNewImage = true;
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    if (ImageDataW == 0) return false;
                    else return !ExpInProgress;
                }
            }
        }

        /// <summary>
        /// The last image, ImageDataW by ImageDataD. Element [x, y] is the binned pixel at
        /// (StartX + x, StartY + y) counted from the top left; the camera sends the rows from the
        /// bottom edge up, so they are turned over here. A CMOS image marked by ImageReady or
        /// StopExposure is downloaded first.
        /// </summary>
        public object ImageArray
        {
            get
            {
                // Holding ExpLock keeps a timer-driven download from changing ImageData while it
                // is copied.
                lock (ExpLock)
                {
                    // A pending CMOS image is read here on first access, so this getter can take
                    // as long as a readout.
                    if (DownloadNewImage) LoadImageFromCamera();
                    if ((ImageDataW == 0) || ExpInProgress)
                    {
                        LastErrorString = "Image not ready.";
                        throw new Exception(LastErrorString);
                    }
                    Int32[,] Image = new Int32[ImageDataW, ImageDataD];
                    for (int y = 0; y < ImageDataD; y++)
                    {
                        for (int x = 0; x < ImageDataW; x++)
                        {
                            // Row y of the result comes from stored row ImageDataD - 1 - y.
                            // Example: with 3 rows of 4, y 0 copies elements 8 to 11 and y 2
                            // copies elements 0 to 3.
                            Image[x, y] = ImageData[(ImageDataD - 1 - y) * ImageDataW + x];
                        }
                    }
                    return Image;
                }
            }
        }

        public object ImageArrayVariant
        {
            // Boxes each pixel of ImageArray into an object array for clients that need a variant
            // array; since it reads ImageArray, it downloads and throws in the same cases.
            get
            {
                Int32[,] Image = (Int32[,])ImageArray;
                ImageDataVariant = new Object[Image.GetLength(0), Image.GetLength(1)];
                for (int y = 0; y < Image.GetLength(1); y++)
                {
                    for (int x = 0; x < Image.GetLength(0); x++)
                    {
                        ImageDataVariant[x, y] = Image[x, y];
                    }
                }
                return ImageDataVariant;
            }
        }

        public Int16 BinX
        {
            get
            {
                return (Int16)BinningX;
            }
            set
            {
                // The maximum is checked only while connected; StartExposure repeats the check
                // against the live camera.
                if (value < 1) throw new Exception("Invalid BinX value");
                if (CameraConnected)
                {
                    UInt32 ValueMax; 
                    GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningX, out ValueMax);
                    if (value > ValueMax) throw new Exception("Invalid BinX value");
                }
                // Changing binning does not rescale NumX or StartX; the subframe stays in binned
                // pixels.
                BinningX = (UInt32)value;
            }
        }

        public Int16 BinY
        {
            get
            {
                return (Int16)BinningY;
            }
            set
            {
                if (value < 1) throw new Exception("Invalid BinY value");
                if (CameraConnected)
                {
                    UInt32 ValueMax;
                    GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningY, out ValueMax);
                    if (value > ValueMax) throw new Exception("Invalid BinY value");
                }
                BinningY = (UInt32)value;
            }
        }

        public Boolean CanAsymmetricBin
        {
            get
            {
                return true;
            }
        }

        public Int16 MaxBinX
        {
            get
            {
                UInt32 ValueMax;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningX, out ValueMax) != 0))
                {
                    return (Int16)ValueMax;
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Int16 MaxBinY
        {
            get
            {
                UInt32 ValueMax;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipMaxBinningY, out ValueMax) != 0))
                {
                    return (Int16)ValueMax;
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Int32 NumX
        {
            get
            {
                return ImageW;
            }
            set
            {
                // Stored without checks; StartExposure validates it against the chip size and
                // binning.
                ImageW = value;
            }
        }

        public Int32 NumY
        {
            get
            {
                return ImageD;
            }
            set
            {
                ImageD = value;
            }
        }

        public Double PixelSizeX
        {
            get
            {
                UInt32 Value;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipPixelW, out Value) != 0))
                {
                    // Dividing by 1000 turns the camera's integer into microns; for example 4540
                    // gives 4.54.
                    return Value / 1000.0;
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Double PixelSizeY
        {
            get
            {
                UInt32 Value;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipPixelD, out Value) != 0))
                {
                    return Value / 1000.0;
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Int32 StartX
        {
            get
            {
                return ImageX;
            }
            set
            {
                ImageX = value;
            }
        }

        public Int32 StartY
        {
            get
            {
                return ImageY;
            }
            set
            {
                ImageY = value;
            }
        }

        public Double CCDTemperature
        {
            get
            {
                Single Value;
                // Read fresh on each call; a failed read is reported as "Camera not connect.".
                if ((CameraConnected) && (GetValue(CameraHandle, Drivers.gvChipTemperature, out Value) != 0))
                {
                    return Value;
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Boolean CanGetCoolerPower
        {
            get
            {
                return AbleToCool;
            }
        }

        /// <summary>
        /// Returns percent from a fraction between 0 and 1, so 0.42 gives 42. Cameras flagged for
        /// ReadPowerUtilization return the value cached by the clean timer, which can be up to 15 s
        /// old; a failed direct read returns 0.
        /// </summary>
        public Double CoolerPower
        {
            get
            {
                if (AbleToCool)
                {
                    if (CameraConnected)
                    {
                        if (ReadPowerUtilization)
                        {
                            return PowerUtilization * 100;
                        }
                        float Value;
                        if (GetValue(CameraHandle, Drivers.gvPowerUtilization, out Value) != 0)
                        {
                            return Value * 100;
                        }
                        return 0;
                    }
                    throw new Exception("Camera not connect.");
                }
                else throw new Exception("The method or operation is not implemented.");
            }
        }

        public Boolean CanSetCCDTemperature
        {
            get
            {
                Byte Value;
                // Live capability query; AbleToCool holds the same flag as read at connect time.
                if ((CameraConnected) && (GetBooleanParameter(CameraHandle, Drivers.gbpCooler, out Value) != 0))
                {
                    return (Value != 0);
                }
                else throw new Exception("Camera not connect.");
            }
        }

        public Double SetCCDTemperature
        {
            get
            {
                return CameraWishTemperature;
            }
            set
            {
                // Without cooling the target is only stored. With cooling, values outside -200 to
                // 80 throw, the ramp restarts from the chip temperature, and the cooler is
                // switched on. A chip reading of exactly 0 is treated as unread, and the ramp then
                // resumes from the previous setpoint.
                if (!AbleToCool)
                {
                    CameraWishTemperature = value;
                } else {
                    if (value < -200.0 || value > 80.0) throw new Exception("Invalid value.");
                    float ChipTemperature = 0;
                    if ((!CameraConnected) || (GetValue(CameraHandle, Drivers.gvChipTemperature, out ChipTemperature) == 0))
                    {
                        ChipTemperature = 0;
                    }
                    lock (CoolerLock)
                    {
                        CoolerNextControlTime = DateTime.Now;
                        CameraWishTemperature = value;
                        // The timer starts under CoolerLock with the control time set to now, so
                        // its next tick takes the first step toward the new target.
                        CoolerTimer.Start();
                        if (ChipTemperature != 0)
                        {
                            ActSetTemperature = ChipTemperature;
                        }
                    }
                    // Going through the CoolerOn setter also restarts the ramp from the chip
                    // temperature.
                    if (!CoolerIsOn) CoolerOn = true;
                }
            }
        }

        public Double HeatSinkTemperature
        {
            get
            {
                if (!CameraConnected)
                {
                    LastErrorString = "Camera not connect.";
                    throw new Exception(LastErrorString);
                }
                Single Value;
                // gvHotTemperature is returned as read; a failure throws with its own message.
                if (GetValue(CameraHandle, Drivers.gvHotTemperature, out Value) == 0)
                {
                    LastErrorString = "HeatSinkTemperature is not available.";
                    throw new Exception(LastErrorString);
                }
                return Value;
            }
        }

        public Boolean CoolerOn
        {
            get
            {
                return CoolerIsOn;
            }
            // Turning the cooler off ramps the setpoint toward the camera's own temperature, or
            // toward 20 when that read fails, at the normal speed rather than stopping at once.
            set
            {
                // Ignored silently on cameras without cooling, so CoolerOn keeps reading false.
                if (!AbleToCool)
                {
                    return;
                } else {

                    if (CameraConnected)
                    {
                        float ChipTemperature = 0;
                        // The result isn't checked; a reading of exactly 0 skips re-seeding the
                        // setpoint.
                        GetValue(CameraHandle, Drivers.gvChipTemperature, out ChipTemperature);

                        lock (CoolerLock)
                        {
                            CoolerNextControlTime = DateTime.Now;
                            CoolerTimer.Start();
                            if (ChipTemperature != 0)
                            {
                                ActSetTemperature = ChipTemperature;
                            }
                            if (!value)
                            {
                                float CurTemp;
                                // Read inside CoolerLock, with GetValue taking CameraDriverLock
                                // inside it, the same nesting the cooler timer uses.
                                if (GetValue(CameraHandle, Drivers.gvCameraTemperature, out CurTemp) != 0)
                                    CameraWishTemperature = CurTemp;
                                else CameraWishTemperature = 20;
                            }
                        }
                    }
                    // The flag changes even while disconnected, and OnCameraConnected resumes the
                    // ramp if it is on.
                    lock (CoolerLock)
                    {
                        CoolerIsOn = value;
                    }
                }

            }
        }


        public Boolean CanPulseGuide
        {
            get { return (AbleToGuide); }
        }


        public Boolean IsPulseGuiding
        {
            get
            {
                // False without guide support or a connection; otherwise true while a pulse waits
                // in the pairing window, or as the driver reports a move in progress.
                if ((!AbleToGuide) || (!CameraConnected)) return false;
                Byte Result;
                lock (CameraDriverLock)
                {
                    if (RAWaiting || DecWaiting)
                    {
                        return true;
                    }
                    if (Driver._MoveInProgress(CameraHandle, out Result) != 0)
                    {
                        return (Result != 0);
                    }
                    return false;
                }
            }
        }


        /// <summary>
        /// Pairs pulses: the first pulse on one axis is held and GTimer started, and a pulse on the
        /// other axis that arrives before the timer fires is sent with it in one _MoveTelescope
        /// call. Example: East 200 then North 150 within 50 ms sends (200, 150), while East 200
        /// alone sends (200, 0) when the timer fires. A second pulse on the same axis replaces the
        /// one waiting.
        /// </summary>
        public void PulseGuide(GuideDirections Direction, Int32 Duration)
        {
            // Throws a plain Exception when the camera lacks guide support.
            if (!AbleToGuide) throw new Exception("Not available.");
            lock (CameraDriverLock)
            {
                if ((Direction == GuideDirections.guideNorth) || (Direction == GuideDirections.guideSouth))
                {
                    if (RAWaiting)
                    {
                        // Stopped first so that the timer can't also send the waiting RA pulse on
                        // its own.
                        GTimer.Stop();
                        // RA is waiting, so this Dec pulse pairs with it, signed as in the waiting
                        // branch: North positive, South negative.
                        Driver._MoveTelescope(CameraHandle, (short)RADurationMs, (short)((Direction == GuideDirections.guideNorth) ? Duration : -Duration));
                        RAWaiting = false;
                        RADurationMs = 0;
                    }
                    else
                    {
                        DecWaiting = true;
                        if (Direction == GuideDirections.guideNorth)
                            DecDurationMs = Duration;
                        else 
                            DecDurationMs = -1 * Duration;
                        GTimer.Start();
                    }
                }
                else
                {
                    if (DecWaiting)
                    {
                        GTimer.Stop();
                        // Dec is waiting; this RA pulse is signed East positive, West negative.
                        Driver._MoveTelescope(CameraHandle, (short)((Direction == GuideDirections.guideEast) ? Duration : -Duration), (short)DecDurationMs);
                        DecWaiting = false;
                        DecDurationMs = 0;
                    }                   
                    else
                    {
                        RAWaiting = true;
                        if (Direction == GuideDirections.guideEast)
                            RADurationMs = Duration;
                        else 
                            RADurationMs = -1 * Duration;
                        GTimer.Start();
                    }
                }
            }
        }

        private static void OnGuideTimer(Object source, ElapsedEventArgs e)
        {
            GuideTimer gt = (GuideTimer)source;
            gt.OwningCamera.OnGuideTimerInternal(e);
        }

        /// <summary>
        /// Sends whichever axis is waiting, with the other axis at 0 because cleared durations are
        /// 0, and then resets both.
        /// </summary>
        private void OnGuideTimerInternal(ElapsedEventArgs e)
        {
            // PulseGuide takes the same lock, so a new pulse either joins the waiting one before
            // this runs or starts a new window after it.
            lock (CameraDriverLock)
            {
                // Stopped so that the next single pulse gets a full 50 ms window.
                GTimer.Stop();
                if (RAWaiting || DecWaiting)
                {
                    RAWaiting = false;
                    DecWaiting = false;
                    Driver._MoveTelescope(CameraHandle, (short)RADurationMs, (short)DecDurationMs);
                    RADurationMs = 0;
                    DecDurationMs = 0;
                }
            }
        }


        public void SetupDialog()
        {
            // Blocks until the modal setup form closes.
            DoSetupDialog();
        }

        /// <summary>
        /// Handed to the form so it can ask the driver to probe a camera ID typed into it.
        /// </summary>
        public delegate void UpdateReadModesDelegate(SetupDialogForm F);

        /// <summary>
        /// Called back from the setup form. Connects briefly to the typed camera ID to learn its
        /// read modes and capabilities, fills the form from them, and disconnects. Any failure
        /// leaves the camera disconnected and the form unchanged, and ID text that does not parse
        /// keeps the previous CameraId.
        /// </summary>
        public void UpdateReadModes(SetupDialogForm F)
        {
            try
            {
                if (F.CameraIdText != "") CameraId = UInt32.Parse(F.CameraIdText);
            }
            catch {
            }
            try
            {
                // Reconnecting makes OnCameraConnected read the capabilities again for what may be
                // a new ID.
                if (CameraConnected) SetCameraConnect(false);
                SetCameraConnect(true);
                if (CameraConnected)
                {
                    // The capability fields stay set after disconnecting, and the form is filled
                    // from them below.
                    SetCameraConnect(false);

                    SetReadModesToDialog(F);
                    F.numericUpDownPreflash.Enabled = AbleToPreflash;
                    F.numericUpDownPreflashNumDelete.Enabled = AbleToPreflash;
                    
                    F.trackBarHeating.Enabled = AbleToHeating;
                    F.trackBarHeating.Minimum = 0;
                    F.trackBarHeating.Maximum = MaxHeatingValue;
                    // Four ticks across the range; for example a maximum of 100 puts a tick every
                    // 25.
                    F.trackBarHeating.TickFrequency = MaxHeatingValue / 4;
                    F.labelHeating2.Text = MaxHeatingValue.ToString();
                    // Also clamps an unset Int32.MaxValue to the camera maximum before it reaches
                    // the track bar.
                    if (Heating > MaxHeatingValue) Heating = MaxHeatingValue;
                    F.trackBarHeating.Value = Heating;
                    F.Heating = Heating;
                    
                    F.numericUpDownCoolerSpeed.Enabled = AbleToCool;

                    F.numericUpDownGain.Enabled = AbleToGain;
                    F.numericUpDownGain.Maximum = CameraGainMax;

                    F.numericUpDownFan.Enabled = AbleToFan;
                }
                else
                {
                    SetCameraConnect(false);
                }
            }
            catch {
                SetCameraConnect(false);
            }
        }

        /// <summary>
        /// Lists read mode names in camera order, so a combo index equals the ReadMode index; the
        /// combo is disabled when the camera lists no modes.
        /// </summary>
        public void SetReadModesToDialog(SetupDialogForm F)
        {
            F.comboReadMode.Items.Clear();
            if (ReadModesCount > 0)
            {
                F.comboReadMode.Enabled = true;
                for (int i = 0; i < ReadModesCount; i++)
                    F.comboReadMode.Items.Add(ReadModes[i]);
                F.comboReadMode.SelectedIndex = ReadMode;
            }
            else
                F.comboReadMode.Enabled = false;
        }

        /// <summary>
        /// Shows the setup form filled from the current settings, first probing capabilities with a
        /// brief connect when a camera ID is known and none is connected. Settings are clamped into
        /// the control ranges before display. On OK the values go back into the fields, those that
        /// apply live are sent to a connected camera, and all are saved to the Profile; on Cancel
        /// the fields keep their clamped values.
        /// </summary>
        public void DoSetupDialog()
        {
            SetupDialogForm F = new SetupDialogForm();
            F.UpdateReadModes = new UpdateReadModesDelegate(UpdateReadModes);
            F.Text = s_csDriverDescription + " Setup";
            // The camera ID can't be changed while connected.
            F.textBoxCameraID.Enabled = !CameraConnected;
            F.buttonCameraBrowse.Enabled = !CameraConnected;
            if (CameraId != 0)
            {
                F.textBoxCameraID.Text = CameraId.ToString();
                if (!CameraConnected)
                {
                    try
                    {
                        SetCameraConnect(true);
                    }
                    catch {
                    }
                    if (CameraConnected)
                    {
                        SetCameraConnect(false);
                        F.numericUpDownPreflash.Enabled = AbleToPreflash;
                        F.numericUpDownPreflashNumDelete.Enabled = AbleToPreflash;
                        F.trackBarHeating.Enabled = AbleToHeating;
                        F.numericUpDownCoolerSpeed.Enabled = AbleToCool;
                        F.numericUpDownGain.Enabled = AbleToGain;
                        F.numericUpDownFan.Enabled = AbleToFan;
                    }
                } else {
                    F.numericUpDownPreflash.Enabled = AbleToPreflash;
                    F.numericUpDownPreflashNumDelete.Enabled = AbleToPreflash;
                    F.trackBarHeating.Enabled = AbleToHeating;
                    F.numericUpDownCoolerSpeed.Enabled = AbleToCool;
                    F.numericUpDownGain.Enabled = AbleToGain;
                    F.numericUpDownFan.Enabled = AbleToFan;
                }
            }
            else F.textBoxCameraID.Text = "";
            if (AbleToCool)
            {
                // Clamped into the control's range so that assigning Value doesn't throw.
                if (TemperatureStep < (double)F.numericUpDownCoolerSpeed.Minimum) TemperatureStep = (double)F.numericUpDownCoolerSpeed.Minimum;
                if (TemperatureStep > (double)F.numericUpDownCoolerSpeed.Maximum) TemperatureStep = (double)F.numericUpDownCoolerSpeed.Maximum;
              F.numericUpDownCoolerSpeed.Value = (decimal)TemperatureStep;
            }
            if (AbleToGain)
            {
                if (CameraActGain > CameraGainMax) CameraActGain = CameraGainMax;
                F.numericUpDownGain.Maximum = CameraGainMax;
                F.numericUpDownGain.Value = CameraActGain;
            }
            if (AbleToHeating)
            {
                F.trackBarHeating.Minimum = 0;
                F.trackBarHeating.Maximum = MaxHeatingValue;
                F.trackBarHeating.TickFrequency = MaxHeatingValue / 4;
                F.labelHeating2.Text = MaxHeatingValue.ToString();
                if (Heating > MaxHeatingValue) Heating = MaxHeatingValue;
                F.trackBarHeating.Value = Heating;
                F.Heating = Heating;
            }
            if (AbleToPreflash)
            {
                // An out-of-range preflash is snapped to the control limit, converted through
                // Int32.
                if (Preflash < (Double)F.numericUpDownPreflash.Minimum) Preflash = (Int32)F.numericUpDownPreflash.Minimum;
                if (Preflash > (Double)F.numericUpDownPreflash.Maximum) Preflash = (Int32)F.numericUpDownPreflash.Maximum;
                F.numericUpDownPreflash.Value = (decimal)Preflash;

                if (PreflashNumDelete < (Int32)F.numericUpDownPreflashNumDelete.Minimum) PreflashNumDelete = (Int32)F.numericUpDownPreflashNumDelete.Minimum;
                if (PreflashNumDelete > (Int32)F.numericUpDownPreflashNumDelete.Maximum) PreflashNumDelete = (Int32)F.numericUpDownPreflashNumDelete.Maximum;
                F.numericUpDownPreflashNumDelete.Value = PreflashNumDelete;
            } else {
                F.numericUpDownPreflash.Enabled = false;
                F.numericUpDownPreflashNumDelete.Enabled = false;
            }
            if (AbleToFan)
            {
                F.numericUpDownFan.Minimum = 0;
                F.numericUpDownFan.Maximum = FanControlMax;
                if (FanControl > FanControlMax) FanControl = FanControlMax;
                F.numericUpDownFan.Value = FanControl;
            }

            SetReadModesToDialog(F);
            // Modal; UpdateReadModes can run while the form is open and change the capability
            // fields.
            DialogResult Dr = F.ShowDialog();
            if (Dr.Equals(DialogResult.OK))
            {
                if (F.comboReadMode.Enabled)
                    ReadMode = F.ReadMode;
                if (AbleToPreflash) {
                    Preflash = (Double)F.Preflash;
                    PreflashNumDelete = F.PreflashNumDelete;
                }
                if (AbleToHeating)
                {
                    Heating = F.Heating;
                    if (CameraConnected)
                    {
                        // Heating and fan are sent now when connected; otherwise OnCameraConnected
                        // sends them on the next connect.
                        lock (CameraDriverLock) { Driver._SetWindowHeating(CameraHandle, (Byte)Heating); }
                    }
                }
                if (AbleToCool)
                {
                    // Takes effect on the next cooler control step.
                    TemperatureStep = (double)F.CoolerSpeed;
                }
                if (AbleToFan)
                {
                    FanControl = F.Fan;
                    if (CameraConnected)
                    {
                        lock (CameraDriverLock) { Driver._SetFan(CameraHandle, (Byte)FanControl); }
                    }
                }
                if (AbleToGain)
                {
                    CameraActGain = F.Gain;
                    if (CameraConnected)
                    {
                        lock (CameraDriverLock) { Driver._SetGain(CameraHandle, CameraActGain); }
                    }
                }
                try
                {
                    // The ID text is parsed last, and text that fails to parse keeps the old ID.
                    if (F.CameraIdText != "") CameraId = UInt32.Parse(F.CameraIdText);
                }
                catch
                {
                }
                SaveSettings();
            }
            F.Dispose();
        }

        /// <summary>
        /// Drops any stale handle, connects by CameraId (choosing the first camera when it is 0),
        /// takes handle and driver from CameraHandler, and runs OnCameraConnected only when a
        /// handle was issued. CameraConnected is set from the handle, so a failed connect reports
        /// false.
        /// </summary>
        private bool ConnectToCamera()
        {
            if (CameraHandle != UInt32.MaxValue)
            {
                lock (CameraDriverLock)
                {
                    CameraHandler.DisconnectCamera(CameraId, true, false);
                    CameraHandle = UInt32.MaxValue;
                }
            }
                    lock (CameraDriverLock)
                    {
                        if (CameraId == 0)
                        {
                            // The chosen ID is kept and later saved, so later sessions use the
                            // same camera.
                            CameraId = CameraHandler.GetFirstCamera(true, false);
                        }
                        if (CameraHandler.ConnectCamera(CameraId, true, false))
                        {
                            CameraHandle = CameraHandler.GetCameraHandle(CameraId);
                            Driver = CameraHandler.GetCameraDriver(CameraId);

                            Byte Value = 0;
                            // Stored for CoolerPower and the clean timer.
                            ReadPowerUtilization = ((GetBooleanParameter(CameraHandle, Drivers.gbpReadPowerUtilization, out Value) != 0) && (Value != 0));
                        }
                    }
                    if (CameraHandle != UInt32.MaxValue) 
                    {
                        OnCameraConnected();
                    }                   
            CameraConnected = (CameraHandle != UInt32.MaxValue);
            return CameraConnected;
        }

        /// <summary>
        /// Runs once per successful connect, before CameraConnected is set. Adopts the shared
        /// driver lock, times the shutter, clears the sensor, and reads the capability flags and
        /// read mode list. It then resumes the cooler ramp, sends heating and fan, and starts the
        /// clean timer.
        /// </summary>
        private void OnCameraConnected()
        {
            int index;
            // From here on, code that locks CameraDriverLock uses the object CameraHandler keeps
            // for this camera ID.
            CameraDriverLock = CameraHandler.FindId(CameraId, out index).CameraDriverLock;

            DateTime before;
            TimeSpan openTime;
            TimeSpan openTime2;
            TimeSpan closeTime;
            TimeSpan closeTime2;
            StringBuilder Info;
            UInt32 ChipWidth, ChipHeight;
            lock (CameraDriverLock)
            {
                // Two open and close cycles are timed and averaged, with a 250 ms pause between
                // them. Example: opens of 110 and 130 ms give a ShutterOpenTime of 120.
                before = System.DateTime.Now;
                Driver._Open(CameraHandle);
                openTime = System.DateTime.Now.Subtract(before);
                // Close
                before = System.DateTime.Now;
                Driver._Close(CameraHandle);
                closeTime = System.DateTime.Now.Subtract(before);
                System.Threading.Thread.Sleep(250);
                before = System.DateTime.Now;
                Driver._Open(CameraHandle);
                openTime2 = System.DateTime.Now.Subtract(before);
                before = System.DateTime.Now;
                Driver._Close(CameraHandle);
                closeTime2 = System.DateTime.Now.Subtract(before);
                ShutterOpenTime = (int)((openTime.TotalMilliseconds + openTime2.TotalMilliseconds) / 2);
                ShutterCloseTime = (int)((closeTime.TotalMilliseconds + closeTime2.TotalMilliseconds) / 2);
                // The sensor is cleared after the shutter test and before any exposure.
                Driver._ClearSensor(CameraHandle);
                GetIntegerParameter(CameraHandle, Drivers.gipChipW, out ChipWidth);
                GetIntegerParameter(CameraHandle, Drivers.gipChipD, out ChipHeight);
                if (ImageW == 0) ImageW = (Int32)ChipWidth;
                if (ImageD == 0) ImageD = (Int32)ChipHeight;
            }
            // Reset first, so a failed query below reads as not capable.
            AbleToPreflash = false;
            AbleToHeating = false;
            AbleToCool = false;
            lock (CameraDriverLock)
            {
                Byte Value = 0;
                UInt32 RetVal = 0;
                ReadBeforeClose = ((GetBooleanParameter(CameraHandle, Drivers.gbpReadBeforeClose, out Value) != 0) && (Value != 0));
                // A non-zero maximum means heating is supported, and that maximum then bounds
                // Heating.
                AbleToHeating = ((GetIntegerParameter(CameraHandle, Drivers.gipMaxWindowHeating, out RetVal) != 0) && (RetVal != 0));
                if (AbleToHeating) MaxHeatingValue = (Int32)RetVal;
                AbleToPreflash = ((GetBooleanParameter(CameraHandle, Drivers.gbpPreflash, out Value) != 0) && (Value != 0));
                AbleToCool = ((GetBooleanParameter(CameraHandle, Drivers.gbpCooler, out Value) != 0) && (Value != 0));
                AbleToFan = ((GetBooleanParameter(CameraHandle, Drivers.gbpFan, out Value) != 0) && (Value != 0));
                AbleToGuide = ((GetBooleanParameter(CameraHandle, Drivers.gbpGuide, out Value) != 0) && (Value != 0));
                AbleToGain = ((GetBooleanParameter(CameraHandle, Drivers.gbpGain, out Value) != 0) && (Value != 0));
                if (AbleToFan)
                {
                    if ((GetIntegerParameter(CameraHandle, Drivers.gipMaxFan, out RetVal) != 0) && (RetVal != 0))
                    {
                        FanControlMax = (Int32)RetVal;
                    }
                }
                if (AbleToGain)
                {
                    if ((GetIntegerParameter(CameraHandle, Drivers.gipMaxGain, out RetVal) != 0) && (RetVal != 0))
                    {
                        CameraGainMax = RetVal;
                        // A stored gain above this camera's maximum is lowered to it.
                        if (CameraActGain > CameraGainMax) CameraActGain = CameraGainMax;
                    }
                }
            }
            Info = new StringBuilder(256);
            ReadModesCount = 0;
            ReadModes.Clear();
            lock (CameraDriverLock)
            {
                // Asks for mode 0, 1, 2 and so on until the driver returns zero; each name is read
                // from the reused builder.
                while (Driver._EnumerateReadModes(CameraHandle, ReadModesCount, 255, Info) != 0)
                {
                    ReadModes.Add(Info.ToString());
                    ReadModesCount++;
                }
            }
            // The stored ReadMode is clamped to the listed modes and becomes 0 when there are
            // none.
            if (ReadModesCount == 0) ReadMode = 0;
            else if (ReadMode >= ReadModesCount) ReadMode = ReadModesCount - 1;
            if (AbleToCool)
            {
                // A cooler left on in this instance resumes its ramp when the chip is not at the
                // target; the setpoint itself is not re-seeded here.
                if (CoolerIsOn)
                {
                    float CurTemp = 0;
                    if (GetValue(CameraHandle, Drivers.gvChipTemperature, out CurTemp) != 0)
                    {
                        if (CameraWishTemperature != CurTemp)
                        {
                            CoolerNextControlTime = DateTime.Now;
                            CoolerTimer.Start();
                        }
                    }
                }
            }
            // Heating and fan that are unset (Int32.MaxValue) or above this camera's maximum are
            // clamped to it, as the setup dialog does.
            if (AbleToHeating)
            {
                if (Heating > MaxHeatingValue) Heating = MaxHeatingValue;
                lock (CameraDriverLock)
                {
                    Driver._SetWindowHeating(CameraHandle, (Byte)Heating);
                }
            }
            if (AbleToFan)
            {
                if (FanControl > FanControlMax) FanControl = FanControlMax;
                lock (CameraDriverLock)
                {
                    try
                    {
                        // Fan errors are swallowed so that they don't fail the connect.
                        Driver._SetFan(CameraHandle, (Byte)FanControl);
                    }
                    catch { }
                }
            }
            // Idle sensor clearing begins once connected.
            ClrTimer.Start();
        }

        private void OnCameraDisconnected()
        {
            // Detaches from the shared lock and stops the timers that talk to the camera; ExpTimer
            // and GTimer are left as they are.
            CameraDriverLock = new object();
            CoolerTimer.Stop();
            ClrTimer.Stop();
        }

        #endregion // ICameraV2


        #region ASCOM Common Driver Members

        // Returns the description of the driver, from the customized string above.
        public String DriverInfo
        {

            get
            {
                // Joins the description and three fixed lines with "\n".
                return s_csDriverDescription + "\n" + "Copyright © Allerel Instruments®" + "\n" + "http://www.ccd-vendor.example" + "\n" + "info@ccd-vendor.example";
            }
        }

        // Returns the version of the library and this driver.
        public String DriverVersion
        {
            get
            {
                Version Ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Uses only the major and minor parts of the assembly version, formatted with the
                // invariant culture.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Ver.Major, Ver.Minor);
            }
        }

        // Returns the version of the ASCOM library.
        public Int16 InterfaceVersion
        {
            // ICameraV2 interface level.
            get { return 2; }
        }

        // This method passes a string with the driver name.
        public String Name
        {
            get { return s_csDriverDescription; }
        }

        // This method passes an ArrayList with the supported actions?
        public ArrayList SupportedActions
        {
            // Returns a new empty list on each call.
            get { return new ArrayList(); }
        }

        public String Action(String actionName, String actionParameters)
        {
            // Handles only "LineTime", which returns the camera's integer line time as a decimal
            // string; actionParameters is ignored and other names throw.
            if (actionName == "LineTime")
            {
                UInt32 Value;
                if ((CameraConnected) && (GetIntegerParameter(CameraHandle, Drivers.gipLineTime, out Value) != 0))
                {
                    return Value.ToString();
                }
                else throw new NotConnectedException();
            }
            else throw new MethodNotImplementedException("Action");
        }

        public void CommandBlind(String command, bool raw)
        {
            throw new MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(String command, bool raw)
        {
            throw new MethodNotImplementedException("CommandBool");
        }

        public String CommandString(String command, bool raw)
        {
            throw new MethodNotImplementedException("CommandString");
        }

        public void Dispose()
        {
        }
        // NEW CAMERA INTERFACE PROPERTIES
        public Int16 BayerOffsetX
        {
            get
            {
                if (CameraConnected)
                {
                    Byte value;
                    if ((GetBooleanParameter(CameraHandle, Drivers.gbpRGB, out value) != 0) && (value != 0))
                    {
                        // The X offset is 1 when the camera reports an odd first column and 0
                        // otherwise; monochrome sensors throw PropertyNotImplementedException.
                        GetBooleanParameter(CameraHandle, Drivers.gbpDebayerXOdd, out value);
                        return value != 0 ? (Int16)(1) : (Int16)(0);
                    }
                    else throw new PropertyNotImplementedException("BayerOffsetX");

                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public Int16 BayerOffsetY
        {
            get
            {
                if (CameraConnected)
                {
                    Byte value;
                    if ((GetBooleanParameter(CameraHandle, Drivers.gbpRGB, out value) != 0) && (value != 0))
                    {
                        GetBooleanParameter(CameraHandle, Drivers.gbpDebayerYOdd, out value);
                        return value != 0 ? (Int16)(1) : (Int16)(0);
                    }
                    else throw new PropertyNotImplementedException("BayerOffsetY");

                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public bool CanFastReadout
        {
            get
            {
                if (CameraConnected)
                {
                    // Not supported
                    return false;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public double ExposureMax
        {
            get
            {
                if (CameraConnected)
                {
                    UInt32 Value;
                    // The camera maximum is in milliseconds, so 3600000 gives 3600 s.
                    if (GetIntegerParameter(CameraHandle, Drivers.gipMaximalExposure, out Value) != 0) return Value / 1000.0;
                    else return 2147483;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public double ExposureMin
        {
            get
            {
                if (CameraConnected)
                {
                    UInt32 Value;
                    // The camera minimum is in microseconds, so 1000 gives 0.001 s; when no value
                    // is available it throws MethodNotImplementedException.
                    if (GetIntegerParameter(CameraHandle, Drivers.gipMinimalExposure, out Value) != 0) return Value / 1000000.0;
                    else throw new MethodNotImplementedException("ExposureMin");
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public double ExposureResolution
        {
            get
            {
                // 0 lets any duration be requested.
                return 0;
            }
        }

        public bool FastReadout
        {
            get
            {
                if (CameraConnected)
                {
                    throw new PropertyNotImplementedException();
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
            set
            {
                // Maps true to the camera's preview read mode index and false to its default one;
                // if either read fails, ReadMode is not changed. The getter always throws.
                if (CameraConnected)
                {
                    UInt32 Fast;
                    if (GetIntegerParameter(CameraHandle, Drivers.gipPreviewReadMode, out Fast) == 0) throw new PropertyNotImplementedException();
                    UInt32 Slow;
                    if (GetIntegerParameter(CameraHandle, Drivers.gipDefaultReadMode, out Slow) == 0) throw new PropertyNotImplementedException();
                    if (value == true) ReadMode = (Int32)Fast; else ReadMode = (Int32)Slow;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public Int16 Gain
        {
            get
            {
                if (!AbleToGain) throw new PropertyNotImplementedException("Gain", false);
                return (Int16)(CameraActGain);
            }
            set
            {
                if (!AbleToGain) throw new PropertyNotImplementedException("Gain", true);

                // Requires a connection and sends the gain at once; StartExposure sends it again
                // before each exposure.
                if (CameraConnected)
                {
                    CameraActGain = (UInt32)value;
                    lock (CameraDriverLock) { Driver._SetGain(CameraHandle, CameraActGain); }
                }
                else throw new NotConnectedException();
            }
        }

        public ArrayList Gains
        {
            get
            {
                // No list of named gains is offered; GainMin and GainMax describe the range.
                throw new PropertyNotImplementedException("Gains");
            }
        }

        public Int16 GainMax
        {
            get
            {
                if (AbleToGain) return (Int16)CameraGainMax;
                else throw new PropertyNotImplementedException("GainMax", false);
            }
        }

        public Int16 GainMin
        {
            get
            {
                // The lower bound is fixed at 0.
                if (AbleToGain) return 0;
                else throw new PropertyNotImplementedException("GainMin", false);
            }
        }

        /// <summary>
        /// Only ever 0 or 100, because LoadImageFromCamera sets it only at the start and end of a
        /// readout.
        /// </summary>
        public Int16 PercentCompleted
        {
            get
            {
                // Returned from LoadImageFromCamera function
                return DownloadProgress;
            }
        }

        public Int16 ReadoutMode
        {
            get
            {
                return (Int16)ReadMode;
            }
            set
            {
                // Any value below the mode count is stored, and 0 is accepted even when the camera
                // lists no modes.
                if (value < ReadModesCount) ReadMode = value;
                else if (value != 0) throw new InvalidValueException();
            }
        }

        public ArrayList ReadoutModes
        {
            get
            {
                if (CameraConnected)
                {
                    // A camera that lists no modes throws NotImplementedException; the list
                    // returned is the field itself, refilled on each connect.
                    if (ReadModesCount == 0) { throw new NotImplementedException(); }
                    return ReadModes;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public String SensorName
        {
            get
            {
                StringBuilder Info = new StringBuilder(256);
                // Chip description, trimmed.
                if ((CameraConnected) && (GetStringParameter(CameraHandle, Drivers.gspChipDescription, 255, Info) != 0))
                {
                    return Info.ToString().Trim();
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }

        public SensorType SensorType
        {
            get
            {
                if (CameraConnected)
                {
                    Byte Value;
                    // Colour cameras are reported as RGGB, and BayerOffsetX and BayerOffsetY give
                    // the phase.
                    if ((GetBooleanParameter(CameraHandle, Drivers.gbpRGB, out Value) != 0) && (Value != 0)) return SensorType.RGGB;
                    else return SensorType.Monochrome;
                }
                else
                {
                    LastErrorString = "Camera not connect.";
                    throw new NotConnectedException();
                }
            }
        }



        #endregion

    }
}
