using System;
using System.Windows.Forms;

namespace ASCOM.RalvatroCCD
{
  /// <summary>
  /// The camera driver's settings. GXCamera fills the controls, shows the form and reads the values
  /// back on OK. A camera id chosen with Browse... or typed into the box is handed to
  /// UpdateReadModes, which fills in that camera's read modes and capabilities.
  /// </summary>
  public partial class SetupDialogForm : Form
  {
    public GXCamera.UpdateReadModesDelegate UpdateReadModes = null;

    public SetupDialogForm()
    {
      InitializeComponent();
    }

    public string CameraIdText
    {
      get { return textBoxCameraID.Text.Trim(); }
    }

    public int ReadMode
    {
      get { return comboReadMode.SelectedIndex; }
    }

    public decimal Preflash
    {
      get { return numericUpDownPreflash.Value; }
    }

    public int PreflashNumDelete
    {
      get { return (int)numericUpDownPreflashNumDelete.Value; }
    }

    public int Heating
    {
      get { return trackBarHeating.Value; }
      set { trackBarHeating.Value = value; }
    }

    public decimal CoolerSpeed
    {
      get { return numericUpDownCoolerSpeed.Value; }
    }

    public uint Gain
    {
      get { return (uint)numericUpDownGain.Value; }
    }

    public int Fan
    {
      get { return (int)numericUpDownFan.Value; }
    }

    private void buttonCameraBrowse_Click( object sender, EventArgs e )
    {
      string Id = CameraBrowse.SelectCamera( this, true, false );
      if( Id != "" ) {
        textBoxCameraID.Text = Id;
        UpdateReadModes( this );
      }
    }

    private void textBoxCameraID_Leave( object sender, EventArgs e )
    {
      // Only an id typed by the user is probed; setting Text from code clears Modified.
      if( textBoxCameraID.Modified ) {
        textBoxCameraID.Modified = false;
        UpdateReadModes( this );
      }
    }
  }
}
