/*
 * Declares P/Invoke entry points into gXcmos.dll and overrides the base driver's virtual methods
 * so that each forwards its arguments, out values and result unchanged to the matching import.
 * Most imports carry the new modifier, which hides the base class's static members of the same
 * name, so unqualified calls inside this class bind to this library. Code holding a
 * CDriverCCDandETH reference reaches the library only through the overrides in the Virtual region.
 * No state is kept here, and every handle is supplied by the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace ASCOM.RalvatroCCD
{
    /// <summary>
    /// Thin wrappers over the native CMOS camera library. The camera times its own exposures:
    /// _StartExposure starts one, _ImageReady reports its end, _ReadImage downloads it and
    /// _AbortExposure ends it early, keeping the image or not.
    /// </summary>
    public class CDriverCMOS : CDriverCCDandETH
    {
        /// <summary>
        /// The loader resolves this library on the first call to any import below, not when the
        /// class loads. A missing DLL surfaces there as DllNotFoundException, and a missing export
        /// as EntryPointNotFoundException.
        /// </summary>
        const string CameraDriverDllName = "gXcmos.dll";

        /// <summary>
        /// Cdecl makes the caller pop the arguments, so it has to match how the library's exports
        /// are built or the stack is left unbalanced.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern UInt32 Initialize2(UInt32 Id);

        /// <summary>
        /// Utilization arrives through the out float, and the Byte status comes back separately;
        /// neither is checked here.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte ReadPowerUtilization(UInt32 Handle, 
                                                        out float Utilization);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void Release(UInt32 Handle);

        /// <summary>
        /// The delegate is marshalled as a native function pointer, which stays valid only while
        /// the delegate object is alive.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void Enumerate(EnumCallBack e);

        /// <summary>
        /// Value is a Byte rather than bool, so the caller receives the raw byte and compares it
        /// itself.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte GetBooleanParameter(UInt32 Handle, 
                                                UInt32 Index, out Byte Value);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte GetIntegerParameter(UInt32 Handle, 
                                                UInt32 Index, out UInt32 Value);

        /// <summary>
        /// With CharSet.Ansi the marshaller passes a native buffer sized from the builder's
        /// Capacity and converts the ANSI text back into the builder after the call.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static new extern Byte GetStringParameter(UInt32 Handle, UInt32 Index,
            Int32 String_HIGH, System.Text.StringBuilder String);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte GetValue(UInt32 Handle, 
                                                        UInt32 Index, 
                                                        out float Value);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void ClearSensor(UInt32 Handle);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void Open(UInt32 Handle);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void Close(UInt32 Handle);

        /// <summary>
        /// UseShutter is a Byte so the argument stays one byte wide, because bool marshals as a
        /// four-byte integer by default. x, y, w and d pass through without range checks.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte StartExposure(UInt32 Handle, double ExpTime, 
                            Byte UseShutter, Int32 x, Int32 y, 
                            Int32 w, Int32 d);

        /// <summary>
        /// The UInt16 array is blittable, so it is pinned and its own memory is handed to the
        /// library, which fills it in place. BufferLen travels separately and is not compared with
        /// the array length here.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte ReadImage(UInt32 Handle, UInt32 BufferLen, 
                                            UInt16[] BufferAdr);

        /// <summary>
        /// Ready is an out value separate from the returned status Byte, so the two are distinct
        /// results of one call.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte ImageReady(UInt32 Handle, out Byte Ready);

        /// <summary>
        /// Second is a double and can carry a fractional part; the other date and time fields are
        /// whole Int32 values.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte GetImageTimeStamp(UInt32 Handle, 
                            out Int32 Year, out Int32 Month, out Int32 Day, 
                            out Int32 Hour, out Int32 Minute, out double Second);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte AbortExposure(UInt32 Handle, Byte DownloadFlag);

        /// <summary>
        /// Besides the name written into the builder, each call yields a Color and an Offset for
        /// the filter at Index through out parameters.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static new extern Byte EnumerateFilters2(UInt32 Handle, 
                                UInt32 Index, 
                                Int32 String_HIGH, 
                                System.Text.StringBuilder String, 
                                out UInt32 Color, 
                                out Int32 Offset);

        /// <summary>
        /// Index here is Int32, while EnumerateFilters2 takes a UInt32.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        public static new extern Byte EnumerateReadModes(UInt32 Handle, 
                                Int32 Index, Int32 String_HIGH, 
                                System.Text.StringBuilder String);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetReadMode(UInt32 Handle, Int32 Mode);

        /// <summary>
        /// Separate x and y factors let horizontal and vertical binning differ.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetBinning(UInt32 Handle, 
                                            UInt32 x, 
                                            UInt32 y);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetFilter(UInt32 Handle, UInt32 Index);

        /// <summary>
        /// This import is void, so no status comes back; the same holds for SetGain, ClearSensor,
        /// Open, Close and Release.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void SetTemperature(UInt32 Handle, 
                                                float Temperature);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern void SetGain(UInt32 Handle, UInt32 gain);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetWindowHeating(UInt32 Handle, Byte On);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetPreflash(UInt32 Handle, 
                                                double PreflashTime, 
                                                UInt32 ClearNum);

        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte SetFan(UInt32 Handle, Byte On);

        /// <summary>
        /// Each duration is an Int16, which caps it at 32767 ms; the sign is passed through as
        /// given.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte MoveTelescope(UInt32 Handle, 
                                                Int16 RADurationMs, 
                                                Int16 DecDurationMs);

        /// <summary>
        /// Moving is an out byte separate from the status byte returned.
        /// </summary>
        [DllImport(CameraDriverDllName,
            CallingConvention = CallingConvention.Cdecl)]
        public static new extern Byte MoveInProgress(UInt32 Handle, out Byte Moving);

        #region Virtual

        /// <summary>
        /// Inside this class, name lookup finds the Initialize2 declared above with new before the
        /// base one, so this override reaches gXcmos.dll.
        /// </summary>
        public override UInt32 _Initialize2(UInt32 Id)
        {
            return Initialize2(Id);
        }

        public override Byte _ReadPowerUtilization(UInt32 Handle, 
                                                out float Utilization)
        {
            return ReadPowerUtilization(Handle, out Utilization);
        }

        public override void _Release(UInt32 Handle)
        {
            Release(Handle);
        }

        /// <summary>
        /// Every override in this region forwards to the hiding import of the same name, so it adds
        /// no checks or conversions.
        /// </summary>
        public override Byte _GetBooleanParameter(UInt32 Handle, 
                                                UInt32 Index, out Byte Value)
        {
            return GetBooleanParameter(Handle, Index, out Value);
        }

        public override Byte _GetIntegerParameter(UInt32 Handle, 
                                            UInt32 Index, out UInt32 Value)
        {
            return GetIntegerParameter(Handle, Index, out Value);
        }

        /// <summary>
        /// The caller's StringBuilder is passed straight through, so its Capacity decides the
        /// buffer size the library receives.
        /// </summary>
        public override Byte _GetStringParameter(UInt32 Handle, 
                                            UInt32 Index, 
                                            Int32 String_HIGH, 
                                            System.Text.StringBuilder String)
        {
            return GetStringParameter(Handle, Index, String_HIGH, String);
        }

        public override Byte _GetValue(UInt32 Handle, 
                                        UInt32 Index, out float Value)
        {
            return GetValue(Handle, Index, out Value);
        }

        public override void _ClearSensor(UInt32 Handle)
        {
            ClearSensor(Handle);
        }

        /// <summary>
        /// Open and Close forward with no status, and this class does not track whether a handle is
        /// open.
        /// </summary>
        public override void _Open(UInt32 Handle)
        {
            Open(Handle);
        }
        public override void _Close(UInt32 Handle)
        {
            Close(Handle);
        }

        /// <summary>
        /// The window is given here in the same units as _GetImage: binned pixels, y counted from
        /// the chip's bottom edge.
        /// </summary>
        public override Byte _StartExposure(UInt32 Handle, double ExpTime, 
            Byte UseShutter, 
            Int32 x, Int32 y, Int32 w, Int32 d)
        {
            // The window passes through unchanged, and no binning or origin conversion happens in
            // this class.
            return StartExposure(Handle, ExpTime, UseShutter, x, y, w, d);
        }

        /// <summary>
        /// The caller allocates the buffer and supplies both the array and BufferLen.
        /// </summary>
        public override Byte _ReadImage(UInt32 Handle, UInt32 BufferLen, 
                                        UInt16[] BufferAdr)
        {
            return ReadImage(Handle, BufferLen, BufferAdr);
        }

        public override Byte _EnumerateFilters2(UInt32 Handle, 
                            UInt32 Index, 
                            Int32 String_HIGH, 
                            System.Text.StringBuilder String,
                            out UInt32 Color, 
                            out Int32 Offset)
        {
            // The native call assigns Color and Offset before it returns, which meets the out
            // contract of the override.
            return EnumerateFilters2(Handle, Index, String_HIGH, String, 
                                out Color, out Offset);
        }

        public override Byte _EnumerateReadModes(UInt32 Handle, Int32 Index, 
                            Int32 String_HIGH, 
                            System.Text.StringBuilder String)
        {
            return EnumerateReadModes(Handle, Index, String_HIGH, String);
        }

        public override Byte _SetReadMode(UInt32 Handle, Int32 Mode)
        {
            // The mode index goes to the library as given; it is not checked against what
            // _EnumerateReadModes lists.
            return SetReadMode(Handle, Mode);
        }

        public override Byte _SetBinning(UInt32 Handle, UInt32 x, UInt32 y)
        {
            return SetBinning(Handle, x, y);
        }

        public override Byte _SetFilter(UInt32 Handle, UInt32 Index)
        {
            return SetFilter(Handle, Index);
        }

        /// <summary>
        /// This is a void forward, so a caller cannot learn from it whether the temperature was
        /// accepted.
        /// </summary>
        public override void _SetTemperature(UInt32 Handle, float Temperature)
        {
            SetTemperature(Handle, Temperature);
        }

        public override void _SetGain(UInt32 Handle, UInt32 gain)
        {
            SetGain(Handle, gain);
        }

        public override Byte _SetWindowHeating(UInt32 Handle, Byte On)
        {
            return SetWindowHeating(Handle, On);
        }

        public override Byte _SetPreflash(UInt32 Handle, double PreflashTime, 
                                        UInt32 ClearNum)
        {
            return SetPreflash(Handle, PreflashTime, ClearNum);
        }

        public override Byte _SetFan(UInt32 Handle, Byte On)
        {
            return SetFan(Handle, On);
        }

        public override Byte _MoveTelescope(UInt32 Handle, Int16 RADurationMs, 
                                                Int16 DecDurationMs)
        {
            // The durations go through as Int16 unchanged, so the caller must keep each within the
            // Int16 range before calling.
            return MoveTelescope(Handle, RADurationMs, DecDurationMs);
        }

        public override Byte _MoveInProgress(UInt32 Handle, out Byte Moving)
        {
            return MoveInProgress(Handle, out Moving);
        }

        public override Byte _ImageReady(UInt32 Handle, out Byte Ready)
        {
            // Callers waiting on an exposure poll this, and each poll is one native call with
            // nothing cached here.
            return ImageReady(Handle, out Ready);
        }

        public override Byte _GetImageTimeStamp(UInt32 Handle, out Int32 Year, out Int32 Month,
                       out Int32 Day, out Int32 Hour, out Int32 Minute, out double Second)
        {
            // All six out values are passed by reference to the native side, which assigns them
            // before returning.
            return GetImageTimeStamp(Handle, out Year, out Month, out Day, 
                                    out Hour, out Minute, out Second);
        }

        /// <summary>
        /// A DownloadFlag of 1 keeps the image taken so far for _ReadImage; 0 discards it.
        /// </summary>
        public override Byte _AbortExposure(UInt32 Handle, Byte DownloadFlag)
        {
            // DownloadFlag passes through unchanged, and this class keeps no record of the aborted
            // exposure.
            return AbortExposure(Handle, DownloadFlag);
        }
        #endregion
    }
}
