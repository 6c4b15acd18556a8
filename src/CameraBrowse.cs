using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace ASCOM.RalvatroCCD
{
  public partial class CameraBrowse : Form
  {
    /// <summary>
    /// Dialog that lists the connected cameras and returns the choice in SelectedCameraId, which
    /// stays empty on cancel or when nothing is chosen.
    /// </summary>
    public CameraBrowse()
    {
      InitializeComponent();
    }

    public string SelectedCameraId = "";
    public bool BrowseForFilters = false;
    public ArrayList CameraIds = new ArrayList(0);

    public void AddCamera( UInt32 Id )
    {
      CameraIds.Add( Id );
    }

    /// <summary>
    /// Fills a browser with every id that the two libraries enumerate, shows it and returns the
    /// chosen id, or "" when none is chosen.
    /// </summary>
    public static string SelectCamera( IWin32Window Owner, bool Camera, bool Filter )
    {
      CameraBrowse Browse = new CameraBrowse();
      Browse.BrowseForFilters = Filter;
      CDriverCCDandETH.EnumCallBack Add = new CDriverCCDandETH.EnumCallBack( Browse.AddCamera );
      CDriverCCDandETH.Enumerate( Add );
      CDriverCMOS.Enumerate( Add );
      Browse.CameraScanDone( Camera, Filter );
      Browse.ShowDialog( Owner );
      // Under Mono a modal dialog closed by Dispose(), as this one is, leaves its owner disabled.
      if( Owner is Control )
        ( (Control)Owner ).Enabled = true;
      return Browse.SelectedCameraId;
    }

    /// <summary>
    /// Each id is connected only for its probe and disconnected afterwards, so listing never leaves
    /// a camera held; one that another client holds is not connected, so it is left to that client.
    /// Ids that fail to connect or report no CCD chip are skipped and dropped from CameraIds, so
    /// the list box index keeps matching it.
    /// </summary>
    public void CameraScanDone( bool Camera, bool Filter )
    {
      if( CameraIds.Count > 0 ) {
        for( int i = 0; i < CameraIds.Count; i++ ) {
          uint Id = (uint)CameraIds[i];
          byte present = 0;
          uint CameraHandle = UInt32.MaxValue;
          CDriverCCDandETH CameraDriver = null;
          bool Connected = CameraHandler.ConnectCamera( Id, Camera, Filter );
          if( Connected ) {
            CameraHandle = CameraHandler.GetCameraHandle( Id );
            CameraDriver = CameraHandler.GetCameraDriver( Id );
          }
          // A handle of MaxValue or 0 means no usable connection. GetCameraHandle returns 0 for an
          // unknown id.
          if( ( CameraHandle != UInt32.MaxValue ) && ( CameraHandle != 0 ) ) {		// check presence of CCD chip
            if( ( CameraDriver._GetBooleanParameter( CameraHandle, (uint)CBooleanParameter.INTERFACE_CCD_PRESENT, out present ) == 0 ) || ( present == 0 ) ) {
              CameraHandle = UInt32.MaxValue;
            }
          }
          if( ( CameraHandle != UInt32.MaxValue ) && ( CameraHandle != 0 ) ) {
            StringBuilder Text = new StringBuilder( 256 );
            CameraDriver._GetStringParameter( CameraHandle, (uint)CStringParameter.NAME, 255, Text );
            listBoxCameras.Items.Add( Text.ToString() + " (id=" + Id.ToString() + ")" );
          }
          else
            CameraIds.RemoveAt( i-- );
          if( Connected )
            CameraHandler.DisconnectCamera( Id, Camera, Filter );
        }
      }
    }

    private void buttonOK_Click( object sender, EventArgs e )
    {
      try {
        // A SelectedIndex of -1 throws here, and the catch turns that into an empty selection.
        uint Id = (uint)CameraIds[listBoxCameras.SelectedIndex];
        SelectedCameraId = Id.ToString();
      }
      catch {
        SelectedCameraId = "";
      }
      Dispose();
    }

    private void buttonCancel_Click( object sender, EventArgs e )
    {
      Dispose();
    }

    private void listBoxCameras_DoubleClick( object sender, EventArgs e )
    {
      try {
        uint Id = (uint)CameraIds[listBoxCameras.SelectedIndex];
        SelectedCameraId = Id.ToString();
      }
      catch {
        SelectedCameraId = "";
      }
      Dispose();
    }
  }
}
