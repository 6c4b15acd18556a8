/*
 * Keeps a process-wide table of connected cameras, looked up by id, so the camera side and the
 * filter-wheel side of one device share a single driver object and handle. ConnectCamera marks
 * which side is connected. On first use it creates a named global event that marks the camera as
 * in use, and opens the device with the CCD driver, falling back to the CMOS driver.
 * DisconnectCamera clears a side and releases the handle and slot once neither side is connected.
 * Freed slots become null and are reused, and every other method finds its record through FindId.
 */
using System;
using System.Collections;
using System.Threading;
using ASCOM;
using ASCOM.RalvatroCCD;


namespace ASCOM.RalvatroCCD
{
  /// <summary>
  /// CameraHandle of UInt32.MaxValue means the device is not open; Filter only holds what
  /// SetFilterWheel stored.
  /// </summary>
  public class CameraElem
  {
    public bool CameraConnect = false;
    public bool FiltersConnect = false;
    public UInt32 CameraId = 0;
    public UInt32 CameraHandle = UInt32.MaxValue;
    public Int16 Filter = 0;

    public CDriverCCDandETH Driver = null;
    public object CameraDriverLock = new object();
    public EventWaitHandle GlobalEvent = null;
  }

  public class CameraHandler
  {
    private static UInt32 FirstCameraId = 0;
    public static ArrayList Cameras = new ArrayList( 32 );
    //-------------------------------------------------------------------------

    public static void GetFirstCamera_CB( UInt32 Id )
    {
      // Keeps only the first id that enumeration reports.
      if( FirstCameraId == 0 )
        FirstCameraId = Id;
    }

    public static UInt32 GetFirstCamera( bool Camera, bool Filter )
    {
      // Reset first, since the callback only fills a zero value; the CMOS library is asked only
      // when the CCD/ETH library reports nothing.
      FirstCameraId = 0;
      CDriverCCDandETH.EnumCallBack Enum = new CDriverCCDandETH.EnumCallBack( GetFirstCamera_CB );
      CDriverCCDandETH.Enumerate( Enum );
      if( FirstCameraId == 0 ) {
        CDriverCCDandETH.EnumCallBack EnumCMOS = new CDriverCCDandETH.EnumCallBack( GetFirstCamera_CB );
        CDriverCMOS.Enumerate( EnumCMOS );
      }
      // With nothing enumerated, a single table entry whose requested side is still free is
      // offered, so the other side can attach to the open device.
      if( ( FirstCameraId == 0 ) && ( Cameras.Count == 1 ) && ( Cameras[0] != null ) ) {
        CameraElem CE = (CameraElem)Cameras[0];
        if( ( ( Camera && !CE.CameraConnect ) || ( Filter && !CE.FiltersConnect ) ) ) {
          FirstCameraId = CE.CameraId;
        }
      }
      return FirstCameraId;
    }

    public static CameraElem FindId( UInt32 CameraId, out int i )
    {
      i = 0;
      // Null slots are skipped; with no match i ends equal to Cameras.Count.
      while( ( i < Cameras.Count ) && ( ( Cameras[i] == null ) || ( ( (CameraElem)Cameras[i] ).CameraId != CameraId ) ) ) {
        i++;
      }
      if( ( i < Cameras.Count ) && ( Cameras[i] != null ) )
        return (CameraElem)Cameras[i];
      return null;
    }

    public static UInt32 GetCameraHandle( UInt32 CameraId )
    {
      int i;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null )
        return CE.CameraHandle;
      // 0 for an unknown id, which the browser's scan treats like UInt32.MaxValue as unusable.
      return 0;
    }

    public static CDriverCCDandETH GetCameraDriver( UInt32 CameraId )
    {
      int i;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null )
        return CE.Driver;
      return null;
    }

    public static bool ConnectCamera( UInt32 CameraId, bool Camera, bool Filters )
    {
      int i;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null ) {
        // A side that is already connected is refused, and no flag changes.
        if( ( CE.CameraConnect && Camera ) || ( CE.FiltersConnect && Filters ) ) {
          return false;
        }
        if( Camera )
          CE.CameraConnect = true;
        if( Filters )
          CE.FiltersConnect = true;
      }
      else {
        // The event lives in the Global namespace, so an open event made by another process means
        // that process holds the camera.
        string EventName = "Global\\CZ_CAMERA_VENDOR_ASCOM_CAMERA_LOCK_" + CameraId.ToString();
        bool InUse = false;
        try {
          EventWaitHandle Existing = EventWaitHandle.OpenExisting( EventName );
          Existing.Close();
          InUse = true;
        }
        catch {
        }
        if( InUse )
          return false;

        CE = new CameraElem();
        CE.GlobalEvent = new EventWaitHandle( false, EventResetMode.ManualReset, EventName );
        if( Camera )
          CE.CameraConnect = true;
        if( Filters )
          CE.FiltersConnect = true;
        CE.CameraId = CameraId;
        byte value = 0;

        int j = 0;
        // Fill the first freed slot before growing the list.
        while( ( j < Cameras.Count ) && ( Cameras[j] != null ) ) {
          j++;
        }
        if( j < Cameras.Count ) {
          Cameras[j] = CE;
        }
        else {
          Cameras.Add( CE );
        }


        CE.Driver = new CDriverCCDandETH();
        CE.CameraHandle = CE.Driver._Initialize2( CE.CameraId );
        // No handle, a failed query or no CCD chip switches to the CMOS driver, after releasing
        // any handle already opened.
        if( ( CE.CameraHandle == UInt32.MaxValue ) || ( CE.Driver._GetBooleanParameter( CE.CameraHandle, (uint)CBooleanParameter.INTERFACE_CCD_PRESENT, out value ) == 0 ) || ( value == 0 ) ) {
          if( CE.CameraHandle != UInt32.MaxValue )
            CE.Driver._Release( CE.CameraHandle );
          CE.Driver = new CDriverCMOS();
          CE.CameraHandle = CE.Driver._Initialize2( CE.CameraId );
        }

        if( CE.CameraHandle == UInt32.MaxValue ) {
          // On failure only the requested sides are undone; FindId also supplies the slot index to
          // clear.
          CE = FindId( CameraId, out i );
          if( Camera ) CE.CameraConnect = false;
          if( Filters ) CE.FiltersConnect = false;
          if( ( !CE.CameraConnect ) && ( !CE.FiltersConnect ) ) {
            Cameras[i] = null;
            CE.GlobalEvent.Close();
          }
        }
      }
      return CE.CameraHandle != UInt32.MaxValue;
    }

    public static void DisconnectCamera( UInt32 CameraId, bool Camera, bool Filters )
    {
      int i = 0;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null ) {
        if( Camera )
          CE.CameraConnect = false;
        if( Filters )
          CE.FiltersConnect = false;
        if( ( !CE.CameraConnect ) && ( !CE.FiltersConnect ) ) {
          // The handle is released only when neither side is still connected.
          CE.Driver._Release( CE.CameraHandle );
          Cameras[i] = null;
          CE.GlobalEvent.Close();
        }
      }
    }
    //-------------------------------------------------------------------------
    public static void SetFilterWheel( UInt32 CameraId, Int16 Filter )
    {
      int i = 0;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null ) {
        // Unknown ids are ignored.
        CE.Filter = Filter;
      }
    }

    public static bool GetFilterWheel( UInt32 CameraId, out Int16 Filter )
    {
      int i = 0;
      CameraElem CE = FindId( CameraId, out i );
      if( CE != null ) {
        Filter = CE.Filter;
        return true;
      }
      // False with 0 when the id has no record.
      Filter = 0;
      return false;
    }
  }
}
