namespace ASCOM.RalvatroCCD
{
	partial class WheelSetupDialogForm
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
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelCameraID
			// 
			this.labelCameraID.AutoSize = true;
			this.labelCameraID.Location = new System.Drawing.Point( 12, 15 );
			this.labelCameraID.Name = "labelCameraID";
			this.labelCameraID.Size = new System.Drawing.Size( 57, 13 );
			this.labelCameraID.Text = "Camera id:";
			// 
			// textBoxCameraID
			// 
			this.textBoxCameraID.Location = new System.Drawing.Point( 90, 12 );
			this.textBoxCameraID.Name = "textBoxCameraID";
			this.textBoxCameraID.Size = new System.Drawing.Size( 120, 20 );
			this.textBoxCameraID.TabIndex = 0;
			// 
			// buttonCameraBrowse
			// 
			this.buttonCameraBrowse.Location = new System.Drawing.Point( 220, 10 );
			this.buttonCameraBrowse.Name = "buttonCameraBrowse";
			this.buttonCameraBrowse.Size = new System.Drawing.Size( 75, 23 );
			this.buttonCameraBrowse.TabIndex = 1;
			this.buttonCameraBrowse.Text = "Browse...";
			this.buttonCameraBrowse.UseVisualStyleBackColor = true;
			this.buttonCameraBrowse.Click += new System.EventHandler( this.buttonCameraBrowse_Click );
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point( 220, 52 );
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size( 75, 23 );
			this.buttonOK.TabIndex = 2;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// WheelSetupDialogForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 307, 87 );
			this.Controls.Add( this.buttonOK );
			this.Controls.Add( this.buttonCameraBrowse );
			this.Controls.Add( this.textBoxCameraID );
			this.Controls.Add( this.labelCameraID );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WheelSetupDialogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Filter Wheel Setup";
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelCameraID;
		public System.Windows.Forms.TextBox textBoxCameraID;
		public System.Windows.Forms.Button buttonCameraBrowse;
		private System.Windows.Forms.Button buttonOK;
	}
}
