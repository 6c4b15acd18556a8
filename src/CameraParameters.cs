namespace ASCOM.RalvatroCCD
{
  /// <summary>
  /// Parameter indexes of the native camera libraries beside the Drivers constants. They are
  /// numbered above those, so the two sets never clash.
  /// </summary>
  public enum CBooleanParameter : uint
  {
    INTERFACE_CCD_PRESENT = 0x1000
  }

  public enum CStringParameter : uint
  {
    NAME = 0x1000
  }
}
