/*
 * Checks registration, saved settings and the setup dialogs, with Drive acting as the user on the
 * dialogs the drivers show modally. Registering must write both drivers' descriptions, and
 * settings read at construction must be saved back with bad or missing values replaced by
 * defaults. UpdateReadModes must fill the dialog from whichever camera id is typed, and
 * CameraBrowse must list only cameras that connect. The setup dialogs must save what OK applies
 * and nothing on Cancel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ASCOM.RalvatroCCD.Tests
{
    public class SetupTests : Rig
    {
        /// <summary>
        /// Plays the user: each timer tick runs the next step on the form on top, posted so that a
        /// dialog the step opens runs its own loop outside the tick. Forms left open are closed.
        /// </summary>
        private static Timer Drive(params Action<Form>[] steps)
        {
            int next = 0;
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                // The last visible form in OpenForms is taken as the top one, the dialog a step
                // most recently opened.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null) return;
                // BeginInvoke posts the step, so the tick returns before it runs. A step that
                // opens a modal dialog then blocks in that dialog's own loop, where later ticks
                // still fire and reach the new form. Once the steps run out, each tick closes the
                // top form, so every ShowDialog returns.
                if (next < steps.Length) top.BeginInvoke(steps[next++], top);
                else top.Close();
            };
            // A Windows Forms timer ticks on the UI thread only while a message loop runs, as
            // ShowDialog's does; disposing it ends the driving.
            timer.Start();
            return timer;
        }

        private static void Click(Form form, string text)
        {
            // Searches only the form's top-level controls and throws if no button has that
            // caption.
            form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        [Fact]
        public void RegisterAndUnregisterBothDrivers()
        {
            // Registering the camera type registers the filter wheel driver too, each description
            // going in its key's default value.
            GXCamera.RegisterASCOM(typeof(GXCamera));
            Assert.Equal("Allerel USB Camera 1", Get(""));
            Assert.Equal("Nordvik USB Filter Wheel 1", Get("", "FilterWheel", WheelDriverId));
            GXCamera.UnregisterASCOM(typeof(GXCamera));
            // Both keys are deleted, so their default values read back null.
            Assert.Null(Get(""));
            Assert.Null(Get("", "FilterWheel", WheelDriverId));
        }

        [Fact]
        public void SettingsLastFromOneCameraToTheNext()
        {
            string[] names = { "camera id", "cooler speed", "read mode", "heating_int2", "preflash", "preflash num delete", "gain", "fan control int2" };
            string[] values = { "1001", "7.5", "2", "100", "0.5", "3", "30", "2" };
            for (int i = 0; i < names.Length; i++) Set(names[i], values[i]);
            GXCamera first = new GXCamera();
            ClearSettings("Camera", CameraDriverId);
            // The profile is wiped after construction, so whatever SaveSettings writes must come
            // from what the driver read when it was made.
            first.SaveSettings();
            Assert.Equal(values, names.Select(n => Get(n)));
            // Connecting and disconnecting sends the saved fan setting 2 to the camera.
            Camera(Ccd).Connected = false;
            Assert.Contains("SetFan 1001 2", Log());

            ClearSettings("Camera", CameraDriverId);
            // An out-of-range, an unparsable and an empty value, with the other settings unset.
            Set("cooler speed", "-1");
            Set("read mode", "x");
            Set("fan control int2", "");
            new GXCamera().SaveSettings();
            // Traced: id 0, cooler speed -1 to 5, read mode "x" to 0, unset heating and empty fan
            // to int.MaxValue, preflash 0, preflash num delete 1, gain 0.
            Assert.Equal(new[] { "0", "5", "0", "2147483647", "0", "1", "0", "2147483647" }, names.Select(n => Get(n)));
            // Heating and fan that were never set go to the camera as its maximum.
            ClearLog();
            Camera(Ccd);
            Assert.Contains("SetWindowHeating 1001 200", Log());
            Assert.Contains("SetFan 1001 3", Log());
        }

        [Fact]
        public void UpdateReadModesFillsTheDialogFromTheTypedCamera()
        {
            // The driver stays disconnected; UpdateReadModes asks about the camera typed in the
            // form, not the driver's saved id.
            GXCamera camera = Camera(0, false);
            SetupDialogForm form = new SetupDialogForm();
            form.textBoxCameraID.Text = "1001";
            camera.UpdateReadModes(form);
            Assert.Equal(new object[] { "Normal", "Low noise", "Preview" }, form.comboReadMode.Items.Cast<object>());
            Assert.True(form.comboReadMode.Enabled && form.numericUpDownPreflash.Enabled && form.trackBarHeating.Enabled
                && form.numericUpDownCoolerSpeed.Enabled && form.numericUpDownFan.Enabled);
            // The CCD has no gain control, so gain is off while the CCD-only fields are on.
            Assert.False(form.numericUpDownGain.Enabled);
            Assert.Equal(200, form.trackBarHeating.Maximum);

            form.textBoxCameraID.Text = "2001";
            camera.UpdateReadModes(form);
            Assert.Equal(new object[] { "Standard" }, form.comboReadMode.Items.Cast<object>());
            Assert.False(form.numericUpDownPreflash.Enabled || form.trackBarHeating.Enabled
                || form.numericUpDownCoolerSpeed.Enabled || form.numericUpDownFan.Enabled);
            Assert.True(form.numericUpDownGain.Enabled);
            Assert.Equal(100, form.numericUpDownGain.Maximum);
            // Asking the typed cameras must not connect the driver itself.
            Assert.False(camera.Connected);
        }

        [Fact]
        public void BrowseListsTheCamerasThatConnectAndReturnsTheChosenId()
        {
            CameraBrowse browse = new CameraBrowse();
            browse.AddCamera(1001);
            browse.AddCamera(1999);
            browse.AddCamera(2001);
            // 1999 connects through neither library, so only two entries appear, and no camera may
            // stay in CameraHandler after the scan.
            browse.CameraScanDone(true, false);
            Assert.Equal(new object[] { "Stand-in CCD camera (id=1001)", "Stand-in CMOS camera (id=2001)" },
                browse.listBoxCameras.Items.Cast<object>());
            Assert.All(CameraHandler.Cameras.Cast<object>(), Assert.Null);
            // While ShowDialog blocks, Drive selects the second entry and clicks OK; the form then
            // gives the chosen id as text.
            using (Drive(f => { browse.listBoxCameras.SelectedIndex = 1; Click(f, "OK"); }))
                browse.ShowDialog();
            Assert.Equal("2001", browse.SelectedCameraId);

            // A camera that another client holds is not listed, and stays connected.
            GXCamera camera = Camera(Ccd);
            browse = new CameraBrowse();
            browse.AddCamera(Ccd);
            browse.CameraScanDone(true, false);
            Assert.Empty(browse.listBoxCameras.Items);
            Assert.True(camera.Connected);
        }

        [Fact]
        public void CameraSetupSavesWhatOkApplies()
        {
            // The steps browse, pick the first camera, the CCD, and then set read mode 2, fan 1,
            // cooler speed 12 and heating 100 before OK.
            GXCamera camera = Camera(0, false);
            using (Drive(
                f => Click(f, "Browse..."),
                f => { ((CameraBrowse)f).listBoxCameras.SelectedIndex = 0; Click(f, "OK"); },
                f =>
                {
                    SetupDialogForm form = (SetupDialogForm)f;
                    form.comboReadMode.SelectedIndex = 2;
                    form.numericUpDownFan.Value = 1;
                    form.numericUpDownCoolerSpeed.Value = 12;
                    form.trackBarHeating.Value = 100;
                    Click(f, "OK");
                }))
                camera.SetupDialog();
            Assert.Equal("1001", Get("camera id"));
            Assert.Equal("2", Get("read mode"));
            Assert.Equal("1", Get("fan control int2"));
            Assert.Equal("12", Get("cooler speed"));
            Assert.Equal("100", Get("heating_int2"));
        }

        [Fact]
        public void CameraSetupCancelSavesNothing()
        {
            GXCamera camera = Camera(Ccd, false);
            // The new id is typed but then cancelled, so the saved id stays 1001 and no read mode
            // is ever written.
            using (Drive(f => { ((SetupDialogForm)f).textBoxCameraID.Text = "2001"; Click(f, "Cancel"); }))
                camera.SetupDialog();
            Assert.Equal("1001", Get("camera id"));
            Assert.Null(Get("read mode"));
        }

        [Fact]
        public void WheelSetupSavesTheChosenCamera()
        {
            // Only the id 0 that Wheel saves is used here; the wheel driven below is made directly
            // and is not tracked by Rig.
            Wheel(0);
            GxFilterWheel wheel = new GxFilterWheel();
            // Browse, pick the first camera, then OK on the wheel's own dialog, whose trimmed id
            // the wheel saves.
            using (Drive(
                f => Click(f, "Browse..."),
                f => { ((CameraBrowse)f).listBoxCameras.SelectedIndex = 0; Click(f, "OK"); },
                f => Click(f, "OK")))
                wheel.SetupDialog();
            Assert.Equal("1001", Get("camera id", "FilterWheel", WheelDriverId));
        }
    }
}
