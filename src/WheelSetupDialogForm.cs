using System;
using System.Windows.Forms;

namespace ASCOM.RalvatroCCD
{
  /// <summary>
  /// The filter wheel driver's settings: the id of the camera that carries the wheel, typed or
  /// chosen with Browse... GxFilterWheel reads it back after the form closes.
  /// </summary>
  public partial class WheelSetupDialogForm : Form
  {
    public WheelSetupDialogForm()
    {
      InitializeComponent();
    }

    public string CameraIdText
    {
      get { return textBoxCameraID.Text.Trim(); }
    }

    private void buttonCameraBrowse_Click( object sender, EventArgs e )
    {
      string Id = CameraBrowse.SelectCamera( this, false, true );
      if( Id != "" )
        textBoxCameraID.Text = Id;
    }
  }
}
