namespace ASCOM.RalvatroCCD
{
	partial class SetupDialogForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCameraID = new System.Windows.Forms.Label();
			this.textBoxCameraID = new System.Windows.Forms.TextBox();
			this.buttonCameraBrowse = new System.Windows.Forms.Button();
			this.labelReadMode = new System.Windows.Forms.Label();
			this.comboReadMode = new System.Windows.Forms.ComboBox();
			this.labelPreflash = new System.Windows.Forms.Label();
			this.numericUpDownPreflash = new System.Windows.Forms.NumericUpDown();
			this.labelPreflashNumDelete = new System.Windows.Forms.Label();
			this.numericUpDownPreflashNumDelete = new System.Windows.Forms.NumericUpDown();
			this.labelHeating = new System.Windows.Forms.Label();
			this.trackBarHeating = new System.Windows.Forms.TrackBar();
			this.labelHeating2 = new System.Windows.Forms.Label();
			this.labelCoolerSpeed = new System.Windows.Forms.Label();
			this.numericUpDownCoolerSpeed = new System.Windows.Forms.NumericUpDown();
			this.labelGain = new System.Windows.Forms.Label();
			this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
			this.labelFan = new System.Windows.Forms.Label();
			this.numericUpDownFan = new System.Windows.Forms.NumericUpDown();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownPreflash ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownPreflashNumDelete ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.trackBarHeating ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownCoolerSpeed ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownGain ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownFan ) ).BeginInit();
			this.SuspendLayout();
			// 
			// labelCameraID
			// 
			this.labelCameraID.AutoSize = true;
			this.labelCameraID.Location = new System.Drawing.Point( 12, 15 );
			this.labelCameraID.Name = "labelCameraID";
			this.labelCameraID.Size = new System.Drawing.Size( 140, 13 );
			this.labelCameraID.Text = "Camera id:";
			// 
			// textBoxCameraID
			// 
			this.textBoxCameraID.Location = new System.Drawing.Point( 160, 12 );
			this.textBoxCameraID.Name = "textBoxCameraID";
			this.textBoxCameraID.Size = new System.Drawing.Size( 120, 20 );
			this.textBoxCameraID.TabIndex = 0;
			this.textBoxCameraID.Leave += new System.EventHandler( this.textBoxCameraID_Leave );
			// 
			// buttonCameraBrowse
			// 
			this.buttonCameraBrowse.Location = new System.Drawing.Point( 290, 10 );
			this.buttonCameraBrowse.Name = "buttonCameraBrowse";
			this.buttonCameraBrowse.Size = new System.Drawing.Size( 75, 23 );
			this.buttonCameraBrowse.TabIndex = 1;
			this.buttonCameraBrowse.Text = "Browse...";
			this.buttonCameraBrowse.UseVisualStyleBackColor = true;
			this.buttonCameraBrowse.Click += new System.EventHandler( this.buttonCameraBrowse_Click );
			// 
			// labelReadMode
			// 
			this.labelReadMode.AutoSize = true;
			this.labelReadMode.Location = new System.Drawing.Point( 12, 45 );
			this.labelReadMode.Name = "labelReadMode";
			this.labelReadMode.Size = new System.Drawing.Size( 140, 13 );
			this.labelReadMode.Text = "Read mode:";
			// 
			// comboReadMode
			// 
			this.comboReadMode.Location = new System.Drawing.Point( 160, 42 );
			this.comboReadMode.Name = "comboReadMode";
			this.comboReadMode.Size = new System.Drawing.Size( 205, 21 );
			this.comboReadMode.TabIndex = 2;
			this.comboReadMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// labelPreflash
			// 
			this.labelPreflash.AutoSize = true;
			this.labelPreflash.Location = new System.Drawing.Point( 12, 75 );
			this.labelPreflash.Name = "labelPreflash";
			this.labelPreflash.Size = new System.Drawing.Size( 140, 13 );
			this.labelPreflash.Text = "Preflash (s):";
			// 
			// numericUpDownPreflash
			// 
			this.numericUpDownPreflash.Location = new System.Drawing.Point( 160, 72 );
			this.numericUpDownPreflash.Name = "numericUpDownPreflash";
			this.numericUpDownPreflash.Size = new System.Drawing.Size( 80, 20 );
			this.numericUpDownPreflash.TabIndex = 3;
			this.numericUpDownPreflash.DecimalPlaces = 2;
			this.numericUpDownPreflash.Increment = new decimal( new int[] { 5, 0, 0, 131072 } );
			this.numericUpDownPreflash.Maximum = new decimal( new int[] { 10, 0, 0, 0 } );
			// 
			// labelPreflashNumDelete
			// 
			this.labelPreflashNumDelete.AutoSize = true;
			this.labelPreflashNumDelete.Location = new System.Drawing.Point( 12, 105 );
			this.labelPreflashNumDelete.Name = "labelPreflashNumDelete";
			this.labelPreflashNumDelete.Size = new System.Drawing.Size( 140, 13 );
			this.labelPreflashNumDelete.Text = "Clears after preflash:";
			// 
			// numericUpDownPreflashNumDelete
			// 
			this.numericUpDownPreflashNumDelete.Location = new System.Drawing.Point( 160, 102 );
			this.numericUpDownPreflashNumDelete.Name = "numericUpDownPreflashNumDelete";
			this.numericUpDownPreflashNumDelete.Size = new System.Drawing.Size( 80, 20 );
			this.numericUpDownPreflashNumDelete.TabIndex = 4;
			this.numericUpDownPreflashNumDelete.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
			this.numericUpDownPreflashNumDelete.Maximum = new decimal( new int[] { 10, 0, 0, 0 } );
			this.numericUpDownPreflashNumDelete.Value = new decimal( new int[] { 1, 0, 0, 0 } );
			// 
			// labelHeating
			// 
			this.labelHeating.AutoSize = true;
			this.labelHeating.Location = new System.Drawing.Point( 12, 135 );
			this.labelHeating.Name = "labelHeating";
			this.labelHeating.Size = new System.Drawing.Size( 140, 13 );
			this.labelHeating.Text = "Window heating:";
			// 
			// trackBarHeating
			// 
			this.trackBarHeating.Location = new System.Drawing.Point( 160, 132 );
			this.trackBarHeating.Name = "trackBarHeating";
			this.trackBarHeating.Size = new System.Drawing.Size( 170, 45 );
			this.trackBarHeating.TabIndex = 5;
			this.trackBarHeating.Maximum = 100;
			this.trackBarHeating.TickFrequency = 25;
			// 
			// labelHeating2
			// 
			this.labelHeating2.AutoSize = true;
			this.labelHeating2.Location = new System.Drawing.Point( 335, 135 );
			this.labelHeating2.Name = "labelHeating2";
			this.labelHeating2.Size = new System.Drawing.Size( 25, 13 );
			this.labelHeating2.Text = "100";
			// 
			// labelCoolerSpeed
			// 
			this.labelCoolerSpeed.AutoSize = true;
			this.labelCoolerSpeed.Location = new System.Drawing.Point( 12, 185 );
			this.labelCoolerSpeed.Name = "labelCoolerSpeed";
			this.labelCoolerSpeed.Size = new System.Drawing.Size( 140, 13 );
			this.labelCoolerSpeed.Text = "Cooler speed (deg/min):";
			// 
			// numericUpDownCoolerSpeed
			// 
			this.numericUpDownCoolerSpeed.Location = new System.Drawing.Point( 160, 182 );
			this.numericUpDownCoolerSpeed.Name = "numericUpDownCoolerSpeed";
			this.numericUpDownCoolerSpeed.Size = new System.Drawing.Size( 80, 20 );
			this.numericUpDownCoolerSpeed.TabIndex = 6;
			this.numericUpDownCoolerSpeed.DecimalPlaces = 1;
			this.numericUpDownCoolerSpeed.Increment = new decimal( new int[] { 5, 0, 0, 65536 } );
			this.numericUpDownCoolerSpeed.Minimum = new decimal( new int[] { 5, 0, 0, 65536 } );
			this.numericUpDownCoolerSpeed.Maximum = new decimal( new int[] { 60, 0, 0, 0 } );
			this.numericUpDownCoolerSpeed.Value = new decimal( new int[] { 5, 0, 0, 0 } );
			// 
			// labelGain
			// 
			this.labelGain.AutoSize = true;
			this.labelGain.Location = new System.Drawing.Point( 12, 215 );
			this.labelGain.Name = "labelGain";
			this.labelGain.Size = new System.Drawing.Size( 140, 13 );
			this.labelGain.Text = "Gain:";
			// 
			// numericUpDownGain
			// 
			this.numericUpDownGain.Location = new System.Drawing.Point( 160, 212 );
			this.numericUpDownGain.Name = "numericUpDownGain";
			this.numericUpDownGain.Size = new System.Drawing.Size( 80, 20 );
			this.numericUpDownGain.TabIndex = 7;
			// 
			// labelFan
			// 
			this.labelFan.AutoSize = true;
			this.labelFan.Location = new System.Drawing.Point( 12, 245 );
			this.labelFan.Name = "labelFan";
			this.labelFan.Size = new System.Drawing.Size( 140, 13 );
			this.labelFan.Text = "Fan:";
			// 
			// numericUpDownFan
			// 
			this.numericUpDownFan.Location = new System.Drawing.Point( 160, 242 );
			this.numericUpDownFan.Name = "numericUpDownFan";
			this.numericUpDownFan.Size = new System.Drawing.Size( 80, 20 );
			this.numericUpDownFan.TabIndex = 8;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point( 209, 282 );
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size( 75, 23 );
			this.buttonOK.TabIndex = 9;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point( 290, 282 );
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size( 75, 23 );
			this.buttonCancel.TabIndex = 10;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// SetupDialogForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size( 377, 317 );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.buttonOK );
			this.Controls.Add( this.numericUpDownFan );
			this.Controls.Add( this.labelFan );
			this.Controls.Add( this.numericUpDownGain );
			this.Controls.Add( this.labelGain );
			this.Controls.Add( this.numericUpDownCoolerSpeed );
			this.Controls.Add( this.labelCoolerSpeed );
			this.Controls.Add( this.labelHeating2 );
			this.Controls.Add( this.trackBarHeating );
			this.Controls.Add( this.labelHeating );
			this.Controls.Add( this.numericUpDownPreflashNumDelete );
			this.Controls.Add( this.labelPreflashNumDelete );
			this.Controls.Add( this.numericUpDownPreflash );
			this.Controls.Add( this.labelPreflash );
			this.Controls.Add( this.comboReadMode );
			this.Controls.Add( this.labelReadMode );
			this.Controls.Add( this.buttonCameraBrowse );
			this.Controls.Add( this.textBoxCameraID );
			this.Controls.Add( this.labelCameraID );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupDialogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Camera Setup";
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownPreflash ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownPreflashNumDelete ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.trackBarHeating ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownCoolerSpeed ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownGain ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDownFan ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelCameraID;
		public System.Windows.Forms.TextBox textBoxCameraID;
		public System.Windows.Forms.Button buttonCameraBrowse;
		private System.Windows.Forms.Label labelReadMode;
		public System.Windows.Forms.ComboBox comboReadMode;
		private System.Windows.Forms.Label labelPreflash;
		public System.Windows.Forms.NumericUpDown numericUpDownPreflash;
		private System.Windows.Forms.Label labelPreflashNumDelete;
		public System.Windows.Forms.NumericUpDown numericUpDownPreflashNumDelete;
		private System.Windows.Forms.Label labelHeating;
		public System.Windows.Forms.TrackBar trackBarHeating;
		public System.Windows.Forms.Label labelHeating2;
		private System.Windows.Forms.Label labelCoolerSpeed;
		public System.Windows.Forms.NumericUpDown numericUpDownCoolerSpeed;
		private System.Windows.Forms.Label labelGain;
		public System.Windows.Forms.NumericUpDown numericUpDownGain;
		private System.Windows.Forms.Label labelFan;
		public System.Windows.Forms.NumericUpDown numericUpDownFan;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
	}
}
