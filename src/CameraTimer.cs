/*
 * Four System.Timers.Timer subclasses that differ only in name; each carries its GXCamera in
 * OwningCamera.
 */
using System.Timers;

namespace ASCOM.RalvatroCCD
{
  public class CameraTimer : System.Timers.Timer
  {
    public GXCamera OwningCamera;
  }

  public class ExposureTimer : System.Timers.Timer
  {
    public GXCamera OwningCamera;
  }

  public class GuideTimer : System.Timers.Timer
  {
    public GXCamera OwningCamera;
  }
  
  public class CleanTimer : System.Timers.Timer
  {
    public GXCamera OwningCamera;
  }
}
