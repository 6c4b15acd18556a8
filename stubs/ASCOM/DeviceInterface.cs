// Stand-in for the ASCOM Platform's device interfaces (ASCOM.DeviceInterface), which no package
// registry serves here. It declares only what GXCamera and GxFilterWheel offer their clients.
using System;
using System.Collections;

namespace ASCOM.DeviceInterface
{
    /// <summary>
    /// Holds four of the ASCOM Platform's six camera states: cameraWaiting and cameraReading are
    /// absent, so cameraExposing, cameraDownload and cameraError are numbered 1, 2 and 3 here,
    /// where the platform gives them 2, 4 and 5.
    /// </summary>
    public enum CameraStates
    {
        cameraIdle,
        cameraExposing,
        cameraDownload,
        cameraError
    }

    public enum GuideDirections
    {
        guideNorth,
        guideSouth,
        guideEast,
        guideWest
    }

    /// <summary>
    /// Holds two of the platform's sensor types: with Color absent, RGGB is 1 here where the ASCOM
    /// Platform gives it 2, and CMYG, CMYG2 and LRGB are absent.
    /// </summary>
    public enum SensorType
    {
        Monochrome,
        RGGB
    }

    public interface ICameraV2
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void SetupDialog();
        void Dispose();

        CameraStates CameraState { get; }
        int CameraXSize { get; }
        int CameraYSize { get; }
        double ElectronsPerADU { get; }
        double FullWellCapacity { get; }
        bool HasShutter { get; }
        string LastError { get; }
        int MaxADU { get; }
        bool CanAbortExposure { get; }
        bool CanStopExposure { get; }
        bool CanAsymmetricBin { get; }
        void AbortExposure();
        void StopExposure();
        void StartExposure(double Duration, bool Light);
        double LastExposureDuration { get; }
        string LastExposureStartTime { get; }
        bool ImageReady { get; }
        object ImageArray { get; }
        object ImageArrayVariant { get; }
        short BinX { get; set; }
        short BinY { get; set; }
        short MaxBinX { get; }
        short MaxBinY { get; }
        int NumX { get; set; }
        int NumY { get; set; }
        int StartX { get; set; }
        int StartY { get; set; }
        double PixelSizeX { get; }
        double PixelSizeY { get; }
        double CCDTemperature { get; }
        bool CanGetCoolerPower { get; }
        double CoolerPower { get; }
        bool CanSetCCDTemperature { get; }
        double SetCCDTemperature { get; set; }
        double HeatSinkTemperature { get; }
        bool CoolerOn { get; set; }
        bool CanPulseGuide { get; }
        bool IsPulseGuiding { get; }
        void PulseGuide(GuideDirections Direction, int Duration);
        short BayerOffsetX { get; }
        short BayerOffsetY { get; }
        bool CanFastReadout { get; }
        double ExposureMax { get; }
        double ExposureMin { get; }
        double ExposureResolution { get; }
        bool FastReadout { get; set; }
        short Gain { get; set; }
        ArrayList Gains { get; }
        short GainMax { get; }
        short GainMin { get; }
        short PercentCompleted { get; }
        short ReadoutMode { get; set; }
        ArrayList ReadoutModes { get; }
        string SensorName { get; }
        SensorType SensorType { get; }
    }

    public interface IFilterWheelV2
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void SetupDialog();
        void Dispose();

        short Position { get; set; }
        int[] FocusOffsets { get; }
        string[] Names { get; }
    }
}
