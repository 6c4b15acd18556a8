/*
 * Implements an ASCOM filter wheel driver that drives the filter wheel built into a camera,
 * reached through a shared CameraHandler and a wrapper over a native camera library. The
 * constructor reads a saved camera id from the ASCOM profile. Connecting releases any old handle,
 * picks the first camera when the id is 0, takes a handle and driver object, then reads the filter
 * count, names and focus offsets. Position writes go to CameraHandler and then to the native
 * SetFilter call under the camera's driver lock. The members share CameraHandle (UInt32.MaxValue
 * when none), CameraConnected, Driver and CameraDriverLock, which connect and disconnect keep in
 * step.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ASCOM;
using ASCOM.DeviceInterface;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Win32;
using ASCOM.Utilities;


namespace ASCOM.RalvatroCCD
{
    /// <summary>
    /// COM-visible filter wheel registered under this prog id; all hardware access goes through a
    /// camera id resolved at connect time, so a wheel is usable only while its camera can be
    /// connected.
    /// </summary>
    [Guid("C8D8EF8B-1165-45e2-85C5-33C008BC8E39")]
    [ProgId("ASCOM.RalvatroCCD.GxFilterWheel")]
    [ServedClassName("RalvatroCCD GxFilterWheel")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class GxFilterWheel : IFilterWheelV2
    {
        #region Variables

        /// <summary>
        /// Serves both as the ASCOM profile key under which the camera id is stored and as the id
        /// passed to Register and Unregister.
        /// </summary>
        private static string s_csWheelDriverID = 
            "ASCOM.RalvatroCCD.GxFilterWheel";
        /// <summary>
        /// Used as the registered description and as the text returned by Description, Name,
        /// DriverInfo and the setup dialog title.
        /// </summary>
        private static string 
            s_csWheelDriverDescription = "Nordvik USB Filter Wheel 1";
        
        /// <summary>
        /// One focus offset per filter, rebuilt by OnCameraConnected when the camera reports a
        /// nonzero filter count; a slot stays 0 if enumerating that filter fails.
        /// </summary>
        private int[] FilterOffsets;
        /// <summary>
        /// Filter names parallel to FilterOffsets; a slot stays null if enumerating that filter
        /// fails.
        /// </summary>
        private string[] FilterNames;

        /// <summary>
        /// Value name inside the profile key that holds the camera id as a decimal string.
        /// </summary>
        private const string csCameraId = "camera id";

        /// <summary>
        /// 0 means no camera chosen; ConnectToCamera then replaces it with the first camera
        /// CameraHandler finds.
        /// </summary>
        private uint CameraId = 0;

        /// <summary>
        /// Set true only by ConnectToCamera when a valid handle was obtained, and false by
        /// ConnectToCamera failing or by the disconnect branch of SetCameraConnect.
        /// </summary>
        private bool CameraConnected = false;

        /// <summary>
        /// Last index accepted by the Position setter, starting at 0; the getter returns this value
        /// and does not query the wheel.
        /// </summary>
        private short FilterPosition = 0;

        /// <summary>
        /// Stays 0 until a connect reads the filter count; while 0 the Position setter accepts no
        /// value.
        /// </summary>
        private UInt32 FilterCount = 0;

        /// <summary>
        /// Guards native driver calls; on connect it is replaced by the lock object of the camera's
        /// CameraHandler entry, so code that locks that same object is serialized with this
        /// driver's calls.
        /// </summary>
        public object CameraDriverLock = new object();

        /// <summary>
        /// UInt32.MaxValue marks "no handle". Every connect and disconnect path checks against
        /// this value rather than 0.
        /// </summary>
        uint CameraHandle = UInt32.MaxValue;

        /// <summary>
        /// Null until the first successful connect; the disconnect path resets the handle but
        /// leaves this reference in place.
        /// </summary>
        CDriverCCDandETH Driver = null;
        /// <summary>
        /// Holds the text of the most recent connection failure.
        /// </summary>
        private string LastErrorString = "";
        #endregion

        public GxFilterWheel()
        {
            // The using block disposes the profile even if reading the value throws.
            using (Profile profile = new Profile())
            {

                // The device type must be set before GetValue so the key is looked up among filter
                // wheel drivers.
                profile.DeviceType = "FilterWheel";

                // If the stored value is missing or not a valid unsigned number, Parse throws and
                // the id falls back to 0, which later means use the first camera found.
                try
                { CameraId = UInt32.Parse(profile.GetValue(
                                        s_csWheelDriverID, csCameraId, "")); }
                catch { CameraId = 0; }
            }
        }

        #region IFilterWheel implementation

        #region Properties and functions
        /// <summary>
        /// Saves settings to registry
        /// </summary>
        public void SaveSettings()
        {
            // Writes the current id, including 0, as a decimal string that the constructor parses
            // back on the next start.
            using (Profile profile = new Profile())
            {
                profile.DeviceType = "FilterWheel";
                profile.WriteValue(s_csWheelDriverID, 
                    csCameraId, CameraId.ToString());
            }
        }

        /// <summary>
        /// Registers or unregister driver
        /// </summary>
        public static void RegUnregASCOM(bool bRegister)
        {
            using (Profile profile = new Profile())
            {
                // Register and Unregister act on the filter wheel category, so the type must be
                // set first.
                profile.DeviceType 
                                    = "FilterWheel";
                if (bRegister)
                    profile.Register(s_csWheelDriverID, 
                                     s_csWheelDriverDescription);
                else
                    profile.Unregister(s_csWheelDriverID);
            }
        }

        /// <summary>
        /// Get/Set connection to camera
        /// </summary>
        public bool Connected
        {
            // While connected, each read polls the camera; a failed query (return value 0) or a
            // not-ready answer disconnects the wheel and records an error before the flag is
            // returned.
            get
            {
                if (CameraConnected)
                {
                    byte cameraReady;
                    // The lock taken here is the object held at entry; SetCameraConnect(false)
                    // swaps the field to a new object, which does not affect the lock already
                    // held.
                    lock (CameraDriverLock)
                    {
                        if (Driver._GetBooleanParameter(CameraHandle, 
                                                    Drivers.gbpConnected, 
                                                    out cameraReady) == 0
                            || cameraReady == 0)
                        {
                            SetCameraConnect(false);
                            LastErrorString = "Connection to camera failed.";
                        }
                    }
                }
                return this.CameraConnected;
            }
            set
            {
                // Connect failures surface to the caller as the DriverException thrown by
                // SetCameraConnect.
                SetCameraConnect(value);
            }
        }

        /// <summary>
        /// Acts only on a change of state: requesting true while connected, or false while
        /// disconnected, does nothing.
        /// </summary>
        public void SetCameraConnect(bool value)
        {
            //to connect camera
            if (!CameraConnected & value)
            {
                // On failure CameraConnected is already false, so a later request to connect
                // retries the whole sequence.
                if (!ConnectToCamera())
                {
                    LastErrorString = "Camera not ready.";
                    throw new DriverException("Camera not ready.");
                }
            }

            //to disconnect
            else if (CameraConnected & !value)
            {
                //disconnect camera, if connected
                if (CameraHandle != UInt32.MaxValue)
                {
                    // The handler is told by camera id, not by handle; the handle is then set to
                    // the sentinel so no path reuses it.
                    CameraHandler.DisconnectCamera(CameraId, false, true);
                    CameraHandle = UInt32.MaxValue;
                }
                CameraConnected = false;
                // Called after the flag is cleared so the wheel stops sharing the camera's lock
                // object.
                OnCameraDisconnected();
            }

        }

        /// <summary>
        /// Returns true only when CameraHandler produced a handle other than UInt32.MaxValue; the
        /// result is also stored in CameraConnected.
        /// </summary>
        private bool ConnectToCamera()
        {
            //disconnect camera, if connected
            if (CameraHandle != UInt32.MaxValue)
            {
                // Any leftover handle is released first, so a reconnect always starts from a fresh
                // handle.
                CameraHandler.DisconnectCamera(CameraId, false, true);
                CameraHandle = UInt32.MaxValue;
            }

            if (CameraId == 0)
            {
                // The chosen id is kept in CameraId, so later connects reuse it; it is written to
                // the profile only if SaveSettings runs.
                CameraId = CameraHandler.GetFirstCamera(false, true);
            }

            //connect camera
            if (CameraHandler.ConnectCamera(CameraId, false, true))
            {
                // Handle and driver come from the same camera entry; if ConnectCamera fails both
                // keep their earlier values and the handle stays at the sentinel set above.
                CameraHandle = CameraHandler.GetCameraHandle(CameraId);
                Driver = CameraHandler.GetCameraDriver(CameraId);
            }


            if (CameraHandle != UInt32.MaxValue)
            {
                // Filter data is read only after a valid handle exists, since every native call
                // below needs it.
                OnCameraConnected();
            }

            CameraConnected = UInt32.MaxValue != CameraHandle;
            return CameraConnected;
        }

        /// <summary>
        /// Reads the wheel layout: the filter count, then each filter's name and offset by index.
        /// For example, a count of 5 builds arrays of length 5 and queries indices 0 to 4. A failed
        /// count query leaves FilterCount at 0 and the arrays are not rebuilt.
        /// </summary>
        private void OnCameraConnected()
        {
            FilterCount = 0;
            // Capacity 256, with 255 passed below as the length limit for each native name copy.
            System.Text.StringBuilder strName 
                                    = new System.Text.StringBuilder(256);
            uint color;
            int offset, index;
            // Adopts the lock object of this camera's CameraHandler entry so driver calls here and
            // elsewhere can exclude each other; the index output is not used.
            CameraDriverLock 
                    = CameraHandler.FindId(CameraId, out index)
                                            .CameraDriverLock;

            uint buffer = 0;

            // A nonzero return means success; on failure FilterCount stays at the 0 set above.
            if (Driver._GetIntegerParameter(CameraHandle, 
                            Drivers.gipFilters, out buffer) != 0)
            {
                FilterCount = buffer;
            }

            if (FilterCount != 0)
            {
                FilterOffsets = new int[FilterCount];
                FilterNames = new string[FilterCount];

                // A failed index is skipped, leaving a null name and a 0 offset in that slot.
                for (uint i = 0; i < FilterCount; ++i)
                    if (Driver._EnumerateFilters2(CameraHandle, 
                                                  i, 
                                                  255, 
                                                  strName,
                                                  out color, 
                                                  out offset) != 0)
                    {
                        // The text is copied out because the same builder is passed for the next
                        // index.
                        FilterNames[i] = strName.ToString();
                        FilterOffsets[i] = offset;
                    }
            }
        }

        private void OnCameraDisconnected()
        {
            // A fresh object, so this wheel no longer locks the camera's shared lock object.
            CameraDriverLock = new object();
        }

        /// <summary>
        /// Get and set filter position
        /// </summary>
        public short Position
        {
            get
            {
                return this.FilterPosition;
            }
            set
            {
                // A plain Exception rather than an ASCOM exception type is thrown here.
                if (!CameraConnected)
                    throw new Exception("Camera not connect.");

                // Out-of-range values are ignored without error; with FilterCount 5, the value 5
                // returns and leaves the position unchanged, while 4 is accepted.
                if (value < 0 || value >= FilterCount)
                    return;

                FilterPosition = value;
                
                // The handler is informed before the hardware is moved; the native call below runs
                // under the camera's lock.
                CameraHandler.SetFilterWheel(CameraId, FilterPosition);

                if (CameraConnected)
                {
                    lock (CameraDriverLock)
                        Driver._SetFilter(CameraHandle, (uint)FilterPosition);
                }
            }

        }

        /// <summary>
        /// Get filters offset
        /// </summary>
        public int[] FocusOffsets
        {
            get
            {
                // Before any filter data exists, callers get a one-element array holding 0.
                if (FilterOffsets == null)
                {
                    return new int[] { 0 };
                }
                // Returns the field itself, not a copy.
                return FilterOffsets;
            }
        }

        /// <summary>
        /// Get filters names
        /// </summary>
        public string[] Names
        {
            get
            {
                if (FilterNames == null)
                {
                    // Before any filter data exists, callers get a single placeholder name.
                    return new string[] { "<no filters>" };
                }
                return FilterNames;
            }
        }

        /// <summary>
        /// Shows setup dialog
        /// </summary>
        public void SetupDialog()
        {
            // Runs the same dialog as DoSetupDialog.
            this.DoSetupDialog();
        }

        /// <summary>
        /// Lets the user choose the camera id and saves it
        /// </summary>
        public void DoSetupDialog()
        {
            // The dialog shows the current id, lets the user change it, and the result is saved
            // whether or not it changed.
            WheelSetupDialogForm setupForm = new WheelSetupDialogForm();
            setupForm.Text = s_csWheelDriverDescription + " Setup";
            // An id of 0 is shown as a blank field.
            if (CameraId != 0)
                setupForm.textBoxCameraID.Text = CameraId.ToString();
            else
                setupForm.textBoxCameraID.Text = "";

            // Modal, so the id is read only after the dialog closes.
            setupForm.ShowDialog();

            try
            {
                // A blank entry keeps the current id; text that does not parse as an unsigned
                // number is caught below and also keeps it.
                if (setupForm.CameraIdText != "")
                    CameraId = UInt32.Parse(setupForm.CameraIdText);
            }
            catch { }
            setupForm.Dispose();

            // Saved even when the dialog was cancelled or the id did not change.
            SaveSettings();
        }
        #endregion

        #region not implemented
        /// <summary>
        /// Supports only the case-sensitive name "LineTime", returning the camera's line time as a
        /// decimal string; parameters are ignored and any other name throws
        /// MethodNotImplementedException.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            // The one action in SupportedActions: the shared camera's line time.
            if (actionName == "LineTime")
            {
                uint lineTime;
                lock (CameraDriverLock)
                {
                    // The connected check comes first, so Driver is not touched while
                    // disconnected; a failed query falls through to NotConnectedException.
                    if (CameraConnected && Driver._GetIntegerParameter(CameraHandle,
                                            Drivers.gipLineTime, out lineTime) != 0)
                        return lineTime.ToString();
                }
                throw new NotConnectedException();
            }
            throw new MethodNotImplementedException("Action");
        }

        public void CommandBlind(string command, bool raw)
        {
            // Raw command passthrough is not offered; each Command method throws
            // MethodNotImplementedException.
            throw new MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            throw new MethodNotImplementedException("CommandString");
        }

        public void Dispose()
        {
            throw new System.NotImplementedException();
        }
        #endregion
        #endregion

        #region IFilterWheelV2 implementation

        /// <summary>
        /// Get driver info/type
        /// </summary>
        public string Description
        {
            get
            {
                return s_csWheelDriverDescription;
            }
        }

        /// <summary>
        /// Get driver info/type
        /// </summary>
        public string DriverInfo
        {
            get
            {
                // Joins several lines with "\n" into one string.
                return s_csWheelDriverDescription + "\n" +
                       "Copyright © Nordvik Instruments®" + "\n" +
                       "http://www.nordvik.example" + "\n" + "info@nordvik.example";
            }
        }

        /// <summary>
        /// Get driver version
        /// </summary>
        public string DriverVersion
        {
            get
            {
                // Reads the version of the executing assembly, which is this driver.
                Version version = 
                            System.Reflection.Assembly.GetExecutingAssembly()
                                                            .GetName().Version;
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                                                version.Major, version.Minor);
            }
        }

        /// <summary>
        /// Get interface version
        /// </summary>
        public short InterfaceVersion
        {
            get
            {
                // Reports version 2 of the filter wheel interface.
                return 2;
            }
        }

        /// <summary>
        /// Get wheel name
        /// </summary>
        public string Name
        {
            get
            {
                return s_csWheelDriverDescription + " driver";
            }
        }

        public ArrayList SupportedActions
        {
            get
            {
                // A new list is built on each read, so callers cannot change the set seen by
                // others.
                ArrayList actions = new ArrayList(1);
                actions.Add("LineTime");
                return actions;
            }
        }
        #endregion


    }

    #region Dll drivers interface class

    /// <summary>
    /// Index constants passed to the native parameter queries; in this file gbpConnected goes to
    /// _GetBooleanParameter, and gipFilters and gipLineTime go to _GetIntegerParameter. The values
    /// are fixed by the native library and must not be renumbered.
    /// </summary>
    public class Drivers {
        public const UInt32 gbpConnected = 0;
        public const UInt32 gbpSubFrame = 1;
        public const UInt32 gbpReadModes = 2;
        public const UInt32 gbpShutter = 3;
        public const UInt32 gbpCooler = 4;
        public const UInt32 gbpFan = 5;
        public const UInt32 gbpFilters = 6;
        public const UInt32 gbpGuide = 7;
        public const UInt32 gbpWindowHeating = 8;
        public const UInt32 gbpPreflash = 9;
        public const UInt32 gbpGain = 13;
        public const UInt32 gbpReadBeforeClose = 15;
        public const UInt32 gbpGPS = 16;
        public const UInt32 gbpRGB = 0x80;
        public const UInt32 gbpCMY = 0x81;
        public const UInt32 gbpCMYG = 0x82;
        public const UInt32 gbpDebayerXOdd = 0x83;
        public const UInt32 gbpDebayerYOdd = 0x84;
        public const UInt32 gbpInterlaced = 0x100;
        public const UInt32 gbpReadPowerUtilization = 0x10000;

        public const UInt32 gipCameraId = 0;
        public const UInt32 gipChipW = 1;
        public const UInt32 gipChipD = 2;
        public const UInt32 gipPixelW = 3;
        public const UInt32 gipPixelD = 4;
        public const UInt32 gipMaxBinningX = 5;
        public const UInt32 gipMaxBinningY = 6;
        public const UInt32 gipReadModes = 7;
        public const UInt32 gipFilters = 8;
        public const UInt32 gipMinimalExposure = 9;
        public const UInt32 gipMaximalExposure = 10;
        public const UInt32 gipMaximalMoveTime = 11;
        public const UInt32 gipDefaultReadMode = 12;
        public const UInt32 gipPreviewReadMode = 13;
        public const UInt32 gipMaxWindowHeating = 14;
        public const UInt32 gipMaxFan = 15;
        public const UInt32 gipMaxGain = 16;
        public const UInt32 gipMaxPossiblePixelValue = 17;
        public const UInt32 gipLineTime = 18;
        public const UInt32 gipFirmwareMajor = 0x80;
        public const UInt32 gipFirmwareMinor = 0x81;
        public const UInt32 gipFirmwareBuild = 0x82;
        public const UInt32 gipDriverMajor = 0x83;
        public const UInt32 gipDriverMinor = 0x84;
        public const UInt32 gipDriverBuild = 0x85;

        public const UInt32 gspCameraDescription = 0;
        public const UInt32 gspManufacturer = 1;
        public const UInt32 gspCameraSerial = 2;
        public const UInt32 gspChipDescription = 3;

        public const UInt32 gvChipTemperature = 0;
        public const UInt32 gvHotTemperature = 1;
        public const UInt32 gvCameraTemperature = 2;
        public const UInt32 gvEnvironmentTemperature = 3;
        public const UInt32 gvSupplyVoltage = 10;
        public const UInt32 gvPowerUtilization = 11;
        public const UInt32 gvADCGain = 20;
    }

    /// <summary>
    /// P/Invoke declarations for the native camera library, all using the Cdecl convention, plus
    /// virtual instance wrappers that forward to them so a subclass can replace any call. Functions
    /// that return Byte are treated as success when nonzero by the callers in this file.
    /// </summary>
    public class CDriverCCDandETH
    {
        /// <summary>
        /// The library is located and loaded by the runtime on the first call to any declaration
        /// below.
        /// </summary>
        const string CameraDriverDllName = "gXusb.dll";

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterNotifyHWND(UInt32 Handle, IntPtr HWND);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 Initialize2(UInt32 Id);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte ReadPowerUtilization(UInt32 Handle, 
                                                        out float Utilization);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(UInt32 Handle);

        /// <summary>
        /// Callback type for Enumerate, which passes each camera id to it; a delegate handed to
        /// native code must stay referenced while that code may still call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EnumCallBack(UInt32 Id);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Enumerate(EnumCallBack e);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetBooleanParameter(UInt32 Handle, 
                                                UInt32 Index, out Byte Value);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetIntegerParameter(UInt32 Handle, 
                                                UInt32 Index, out UInt32 Value);

        /// <summary>
        /// Ansi marshaling copies the native text into the builder, whose capacity must cover the
        /// String_HIGH length passed.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static extern Byte GetStringParameter(UInt32 Handle, UInt32 Index,
            Int32 String_HIGH, System.Text.StringBuilder String);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetValue(UInt32 Handle, 
                                                        UInt32 Index, 
                                                        out float Value);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClearSensor(UInt32 Handle);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Open(UInt32 Handle);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Close(UInt32 Handle);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void BeginExposure(UInt32 Handle, Byte UseShutter);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndExposure(UInt32 Handle, 
                                                Byte UseShutter, 
                                                Byte AbortData);

        /// <summary>
        /// BufferLen is passed separately from the array, so it must match the space the UInt16
        /// array actually provides.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetImage(UInt32 Handle, Int32 x, Int32 y, 
            Int32 w, Int32 d, UInt32 BufferLen, UInt16[] BufferAdr);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetImageExposure(UInt32 Handle, 
                            double ExpTime, 
                            Byte UseShutter, Int32 x, Int32 y, 
                            Int32 w, Int32 d, 
                            UInt32 BufferLen, 
                            UInt16[] BufferAdr);

        /// <summary>
        /// Fills the name, color and focus offset of the filter at Index; OnCameraConnected relies
        /// on this to build FilterNames and FilterOffsets.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static extern Byte EnumerateFilters2(UInt32 Handle, 
                                UInt32 Index, 
                                Int32 String_HIGH, 
                                System.Text.StringBuilder String, 
                                out UInt32 Color, 
                                out Int32 Offset);

        /// <summary>
        /// Same string convention as EnumerateFilters2: Ansi text copied into the builder, bounded
        /// by String_HIGH.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static extern Byte EnumerateReadModes(UInt32 Handle, 
                                Int32 Index, Int32 String_HIGH, 
                                System.Text.StringBuilder String);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetReadMode(UInt32 Handle, Int32 Mode);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetBinning(UInt32 Handle, 
                                            UInt32 x, 
                                            UInt32 y);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetFilter(UInt32 Handle, UInt32 Index);


        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTemperature(UInt32 Handle, 
                                                float Temperature);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetGain(UInt32 Handle, UInt32 gain);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetWindowHeating(UInt32 Handle, Byte On);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetPreflash(UInt32 Handle, 
                                                double PreflashTime, 
                                                UInt32 ClearNum);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte SetFan(UInt32 Handle, Byte On);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte MoveTelescope(UInt32 Handle, 
                                                Int16 RADurationMs, 
                                                Int16 DecDurationMs);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte MoveInProgress(UInt32 Handle, out Byte Moving);

        #region Virtual

        /// <summary>
        /// Each wrapper in this region passes its arguments unchanged to the static declaration of
        /// the same name without the underscore.
        /// </summary>
        public virtual void _RegisterNotifyHWND(UInt32 Handle, IntPtr HWND)
        {
            RegisterNotifyHWND(Handle, HWND);
        }


        public virtual UInt32 _Initialize2(UInt32 Id)
        {
            return Initialize2(Id);
        }

        public virtual Byte _ReadPowerUtilization(UInt32 Handle, 
                                                out float Utilization)
        {
            return ReadPowerUtilization(Handle, out Utilization);
        }

        public virtual void _Release(UInt32 Handle)
        {
            Release(Handle);
        }

        public virtual Byte _GetBooleanParameter(UInt32 Handle, 
                                                UInt32 Index, out Byte Value)
        {
            return GetBooleanParameter(Handle, Index, out Value);
        }

        public virtual Byte _GetIntegerParameter(UInt32 Handle, 
                                            UInt32 Index, out UInt32 Value)
        {
            return GetIntegerParameter(Handle, Index, out Value);
        }

        public virtual Byte _GetStringParameter(UInt32 Handle, 
                                            UInt32 Index, 
                                            Int32 String_HIGH, 
                                            System.Text.StringBuilder String)
        {
            return GetStringParameter(Handle, Index, String_HIGH, String);
        }

        public virtual Byte _GetValue(UInt32 Handle, 
                                        UInt32 Index, out float Value)
        {
            return GetValue(Handle, Index, out Value);
        }

        public virtual void _ClearSensor(UInt32 Handle)
        {
            ClearSensor(Handle);
        }

        public virtual void _Open(UInt32 Handle)
        {
            Open(Handle);
        }
        public virtual void _Close(UInt32 Handle)
        {
            Close(Handle);
        }

        public virtual void _BeginExposure(UInt32 Handle, Byte UseShutter)
        {
            BeginExposure(Handle, UseShutter);
        }
        public virtual void _EndExposure(UInt32 Handle, Byte UseShutter, 
                        Byte AbortData)
        {
            EndExposure(Handle, UseShutter, AbortData);
        }

        public virtual Byte _GetImage(UInt32 Handle, Int32 x, Int32 y, 
                        Int32 w, Int32 d, 
                        UInt32 BufferLen, 
                        UInt16[] BufferAdr)
        {
            return GetImage(Handle, x, y, w, d, BufferLen, BufferAdr);
        }

        /// <summary>
        /// Calls no native function and always returns 0, which callers here read as failure.
        /// </summary>
        public virtual Byte _StartExposure(UInt32 Handle, double ExpTime, 
            Byte UseShutter, 
            Int32 x, Int32 y, Int32 w, Int32 d)
        {
            return 0;
        }

        /// <summary>
        /// Calls no native function and always returns 0.
        /// </summary>
        public virtual Byte _ReadImage(UInt32 Handle, UInt32 BufferLen, 
                                        UInt16[] BufferAdr)
        {
            return 0;
        }

        public virtual Byte _GetImageExposure(UInt32 Handle, 
                                    double ExpTime, 
                                    Byte UseShutter, 
                                    Int32 x, 
                                    Int32 y, 
                                    Int32 w, 
                                    Int32 d, 
                                    UInt32 BufferLen, 
                                    UInt16[] BufferAdr)
        {
            // Single call that both exposes and reads out the image, with the same buffer rules as
            // GetImage.
            return GetImageExposure(Handle, ExpTime, UseShutter, 
                                    x, y, w, d, 
                                    BufferLen, BufferAdr);
        }

        public virtual Byte _EnumerateFilters2(UInt32 Handle, 
                            UInt32 Index, 
                            Int32 String_HIGH, 
                            System.Text.StringBuilder String,
                            out UInt32 Color, 
                            out Int32 Offset)
        {
            return EnumerateFilters2(Handle, Index, String_HIGH, String, 
                                out Color, out Offset);
        }

        public virtual Byte _EnumerateReadModes(UInt32 Handle, Int32 Index, 
                            Int32 String_HIGH, 
                            System.Text.StringBuilder String)
        {
            return EnumerateReadModes(Handle, Index, String_HIGH, String);
        }

        public virtual Byte _SetReadMode(UInt32 Handle, Int32 Mode)
        {
            return SetReadMode(Handle, Mode);
        }

        public virtual Byte _SetBinning(UInt32 Handle, UInt32 x, UInt32 y)
        {
            return SetBinning(Handle, x, y);
        }

        public virtual Byte _SetFilter(UInt32 Handle, UInt32 Index)
        {
            return SetFilter(Handle, Index);
        }

        public virtual void _SetTemperature(UInt32 Handle, float Temperature)
        {
            SetTemperature(Handle, Temperature);
        }

        public virtual void _SetGain(UInt32 Handle, UInt32 gain)
        {
            SetGain(Handle, gain);
        }

        public virtual Byte _SetWindowHeating(UInt32 Handle, Byte On)
        {
            return SetWindowHeating(Handle, On);
        }

        public virtual Byte _SetPreflash(UInt32 Handle, double PreflashTime, 
                                        UInt32 ClearNum)
        {
            return SetPreflash(Handle, PreflashTime, ClearNum);
        }

        public virtual Byte _SetFan(UInt32 Handle, Byte On)
        {
            return SetFan(Handle, On);
        }

        public virtual Byte _MoveTelescope(UInt32 Handle, Int16 RADurationMs, 
                                                Int16 DecDurationMs)
        {
            return MoveTelescope(Handle, RADurationMs, DecDurationMs);
        }

        public virtual Byte _MoveInProgress(UInt32 Handle, out Byte Moving)
        {
            return MoveInProgress(Handle, out Moving);
        }

        /// <summary>
        /// Calls no native function; sets Ready to 0 and returns 0.
        /// </summary>
        public virtual Byte _ImageReady(UInt32 Handle, out Byte Ready)
        {
            Ready = 0;
            return 0;
        }

        /// <summary>
        /// Calls no native function; every time field is set to 0 and the return is 0.
        /// </summary>
        public virtual Byte _GetImageTimeStamp(UInt32 Handle, out Int32 Year, out Int32 Month,
                       out Int32 Day, out Int32 Hour, out Int32 Minute, out double Second)
        {
            Minute = Hour = Day = Month = Year = 0;
            Second = 0;
            return 0;
        }

        /// <summary>
        /// Calls no native function and returns 0 whatever DownloadFlag is.
        /// </summary>
        public virtual Byte _AbortExposure(UInt32 Handle, Byte DownloadFlag)
        {
          return 0;
        }
        #endregion
    }

    #endregion
}
