/*
 * A Windows Forms front end for a fingerprint-capture ActiveX control, axSigIDp1. Initializing the
 * device enables the capture buttons and turns the status label green, and closing it reverses
 * that; closing the form also calls CloseDevice. Each save button asks for a file name, sets
 * low-resolution inclusion from the checkbox, then asks the control to write the image and reports
 * its result code. The buffer button instead takes image bytes from the control and writes the
 * files itself. The combo box sends the chosen dialog delay in milliseconds to the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace SigIDp_csharp_net
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button cmdInit;
		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.Button cmdJpg;
		private System.Windows.Forms.Button cmdTif;
		private System.Windows.Forms.Button cmdBmp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdDelay;
		private System.Windows.Forms.ComboBox Combo1;
		private System.Windows.Forms.Button cmdBmpBuffer;
		private System.Windows.Forms.CheckBox chkLowRes;
		/// <summary>
		/// All device actions go through this control. Its capture methods are only reachable once
		/// a successful InitDevice has enabled the buttons.
		/// </summary>
		private AxSIGIDPLib.AxSigIDp axSigIDp1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.lblStatus = new System.Windows.Forms.Label();
			this.cmdInit = new System.Windows.Forms.Button();
			this.cmdClose = new System.Windows.Forms.Button();
			this.cmdJpg = new System.Windows.Forms.Button();
			this.cmdTif = new System.Windows.Forms.Button();
			this.cmdBmp = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdDelay = new System.Windows.Forms.Button();
			this.Combo1 = new System.Windows.Forms.ComboBox();
			this.cmdBmpBuffer = new System.Windows.Forms.Button();
			this.chkLowRes = new System.Windows.Forms.CheckBox();
			this.axSigIDp1 = new AxSIGIDPLib.AxSigIDp();
			((System.ComponentModel.ISupportInitialize)(this.axSigIDp1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblStatus.Location = new System.Drawing.Point(0, 0);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(56, 16);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = "STATUS";
			// 
			// cmdInit
			// 
			this.cmdInit.Location = new System.Drawing.Point(8, 40);
			this.cmdInit.Name = "cmdInit";
			this.cmdInit.Size = new System.Drawing.Size(112, 24);
			this.cmdInit.TabIndex = 1;
			this.cmdInit.Text = "&INITIALIZE";
			this.cmdInit.Click += new System.EventHandler(this.cmdInit_Click);
			// 
			// cmdClose
			// 
			this.cmdClose.Enabled = false;
			this.cmdClose.Location = new System.Drawing.Point(8, 64);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(112, 24);
			this.cmdClose.TabIndex = 2;
			this.cmdClose.Text = "&CLOSE SENSOR";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// cmdJpg
			// 
			this.cmdJpg.Enabled = false;
			this.cmdJpg.Location = new System.Drawing.Point(8, 112);
			this.cmdJpg.Name = "cmdJpg";
			this.cmdJpg.Size = new System.Drawing.Size(56, 24);
			this.cmdJpg.TabIndex = 4;
			this.cmdJpg.Text = "&JPG";
			this.cmdJpg.Click += new System.EventHandler(this.cmdJpg_Click);
			// 
			// cmdTif
			// 
			this.cmdTif.Enabled = false;
			this.cmdTif.Location = new System.Drawing.Point(64, 112);
			this.cmdTif.Name = "cmdTif";
			this.cmdTif.Size = new System.Drawing.Size(56, 24);
			this.cmdTif.TabIndex = 5;
			this.cmdTif.Text = "&TIF";
			this.cmdTif.Click += new System.EventHandler(this.cmdTif_Click);
			// 
			// cmdBmp
			// 
			this.cmdBmp.Enabled = false;
			this.cmdBmp.Location = new System.Drawing.Point(120, 112);
			this.cmdBmp.Name = "cmdBmp";
			this.cmdBmp.Size = new System.Drawing.Size(56, 24);
			this.cmdBmp.TabIndex = 6;
			this.cmdBmp.Text = "&BMP";
			this.cmdBmp.Click += new System.EventHandler(this.cmdBmp_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(128, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "Dialog Delay (milliseconds)";
			// 
			// cmdDelay
			// 
			this.cmdDelay.Enabled = false;
			this.cmdDelay.Location = new System.Drawing.Point(128, 64);
			this.cmdDelay.Name = "cmdDelay";
			this.cmdDelay.Size = new System.Drawing.Size(136, 24);
			this.cmdDelay.TabIndex = 8;
			this.cmdDelay.Text = "Current &Delay";
			this.cmdDelay.Click += new System.EventHandler(this.cmdDelay_Click);
			// 
			// Combo1
			// 
			this.Combo1.Items.AddRange(new object[] {
															"0",
															"500",
															"1000",
															"1500",
															"2000",
															"2500",
															"3000"});
			this.Combo1.Location = new System.Drawing.Point(128, 40);
			this.Combo1.Name = "Combo1";
			this.Combo1.Size = new System.Drawing.Size(136, 21);
			this.Combo1.TabIndex = 9;
			this.Combo1.Text = "2000";
			this.Combo1.SelectedIndexChanged += new System.EventHandler(this.Combo1_SelectedIndexChanged);
			// 
			// cmdBmpBuffer
			// 
			this.cmdBmpBuffer.Enabled = false;
			this.cmdBmpBuffer.Location = new System.Drawing.Point(176, 112);
			this.cmdBmpBuffer.Name = "cmdBmpBuffer";
			this.cmdBmpBuffer.Size = new System.Drawing.Size(88, 24);
			this.cmdBmpBuffer.TabIndex = 11;
			this.cmdBmpBuffer.Text = "BMP BUFFER";
			this.cmdBmpBuffer.Click += new System.EventHandler(this.cmdBmpBuffer_Click);
			// 
			// chkLowRes
			// 
			this.chkLowRes.Enabled = false;
			this.chkLowRes.Location = new System.Drawing.Point(128, 88);
			this.chkLowRes.Name = "chkLowRes";
			this.chkLowRes.Size = new System.Drawing.Size(112, 16);
			this.chkLowRes.TabIndex = 12;
			this.chkLowRes.Text = "Include Low Res";
			// 
			// axSigIDp1
			// 
			this.axSigIDp1.Enabled = true;
			this.axSigIDp1.Location = new System.Drawing.Point(64, 8);
			this.axSigIDp1.Name = "axSigIDp1";
			this.axSigIDp1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSigIDp1.OcxState")));
			this.axSigIDp1.Size = new System.Drawing.Size(32, 24);
			this.axSigIDp1.TabIndex = 13;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 142);
			this.Controls.Add(this.axSigIDp1);
			this.Controls.Add(this.chkLowRes);
			this.Controls.Add(this.cmdBmpBuffer);
			this.Controls.Add(this.Combo1);
			this.Controls.Add(this.cmdDelay);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmdBmp);
			this.Controls.Add(this.cmdTif);
			this.Controls.Add(this.cmdJpg);
			this.Controls.Add(this.cmdClose);
			this.Controls.Add(this.cmdInit);
			this.Controls.Add(this.lblStatus);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			((System.ComponentModel.ISupportInitialize)(this.axSigIDp1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// STAThread is needed to host the ActiveX control and show the common file dialogs.
			Application.Run(new Form1());
		}

		private void cmdBmp_Click(object sender, System.EventArgs e) 
		{
			string strLow;
			int ret = 0;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Save Fingerprint BMP";
			dlg.Filter = "BMP Files (*.bmp)|*.bmp";
			dlg.FilterIndex = 1;
			dlg.ShowDialog();

			// The ShowDialog result is ignored, so an empty FileName is the only sign that the
			// user cancelled the dialog.
			if (dlg.FileName.Length != 0) 
			{
				if (chkLowRes.Checked)
				{
					axSigIDp1.SetLowResInclusion(true);
					// This cuts the last four characters, expected to be ".bmp", and appends
					// "lowres". For example, "C:\print.bmp" becomes "C:\printlowres", with no
					// extension added before the path goes to the control.
					strLow = dlg.FileName.Substring(0,dlg.FileName.Length-4) + "lowres";
					axSigIDp1.SetLowResInclusionFilepath(strLow);
				}
				else
				{
					axSigIDp1.SetLowResInclusion(false);
				}
				// 1 means saved and 2 means the user cancelled. Any other value is treated as an
				// error.
				ret = axSigIDp1.CreateBmp(dlg.FileName);
				if (ret == 1)
				{
					MessageBox.Show("File saved successfully.", "");
				}
				else if (ret == 2)
				{
					MessageBox.Show("User has canceled operation.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show("Error saving file.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void cmdClose_Click(object sender, System.EventArgs e) 
		{
			int ret;

			ret = axSigIDp1.CloseDevice();
			// For CloseDevice, 0 means success, unlike the Create methods, which use 1. The button
			// states after this mirror the layout at startup.
			if (ret == 0)
			{
				cmdJpg.Enabled = false;
				cmdTif.Enabled = false;
				cmdBmp.Enabled = false;
				cmdClose.Enabled = false;
				cmdInit.Enabled = true;
				cmdDelay.Enabled = false;
				cmdBmpBuffer.Enabled = false;
				chkLowRes.Enabled = false;
				lblStatus.BackColor = Color.Transparent;
			}
			else
			{
				lblStatus.BackColor = Color.Red;
                MessageBox.Show("Failed to close fingerprint device.", "Close failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void cmdDelay_Click(object sender, System.EventArgs e) 
		{
			double cur;

			// The control reports the delay in milliseconds. Dividing by 1000d gives seconds as a
			// double, so 500 becomes 0.5 and 2000 becomes 2. Only exactly 1 takes the singular
			// wording.
			cur = axSigIDp1.GetDialogDelay() / 1000d;
			if (cur != 1)
			{
				MessageBox.Show("The current delay is " + cur + " seconds.", "Current Dialog Delay", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				MessageBox.Show("The current delay is " + cur + " second.", "Current Dialog Delay", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void cmdInit_Click(object sender, System.EventArgs e) 
		{
			int ret;

			// InitDevice returns 0 on success. Init is then disabled so the device cannot be
			// opened twice without a close in between.
			ret = axSigIDp1.InitDevice();
			if (ret == 0)
			{
				cmdJpg.Enabled = true;
				cmdTif.Enabled = true;
				cmdBmp.Enabled = true;
				cmdClose.Enabled = true;
				cmdInit.Enabled = false;
				cmdDelay.Enabled = true;
				cmdBmpBuffer.Enabled = true;
				chkLowRes.Enabled = true;
				lblStatus.BackColor = Color.LawnGreen;
			}
			else
			{
				lblStatus.BackColor = Color.Red;
                MessageBox.Show("Fingerprint device initialization failed!\n\nPlease check connectivity.", "Initialization failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// The red colour is cleared once the message box is dismissed, so red shows only
				// while the warning is open.
				lblStatus.BackColor = Color.Transparent;
			}

		}

		private void cmdJpg_Click(object sender, System.EventArgs e) 
		{
			string strLow;
			int ret= 0;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Save Fingerprint JPG";
			dlg.Filter = "JPG Files (*.jpg)|*.jpg";
			dlg.FilterIndex = 1;
			dlg.ShowDialog();

			if (dlg.FileName.Length != 0) 
			{
				if (chkLowRes.Checked)
				{
					axSigIDp1.SetLowResInclusion(true);
					// Same path rule as the BMP button: "C:\print.jpg" becomes "C:\printlowres".
					strLow = dlg.FileName.Substring(0,dlg.FileName.Length-4) + "lowres";
					axSigIDp1.SetLowResInclusionFilepath(strLow);
				}
				else
				{
					axSigIDp1.SetLowResInclusion(false);
				}
				ret = axSigIDp1.CreateJpg(dlg.FileName);
				if (ret == 1)
				{
					MessageBox.Show("File saved successfully.", "");
				}
				else if (ret == 2)
				{
					MessageBox.Show("User has canceled operation.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show("Error saving file.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void cmdTif_Click(object sender, System.EventArgs e) 
		{
			string strLow;
			int ret = 0;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Save Fingerprint TIF";
			dlg.Filter = "TIF Files (*.tif)|*.tif";
			dlg.FilterIndex = 1;
			dlg.ShowDialog();

			if (dlg.FileName.Length != 0) 
			{
				if (chkLowRes.Checked)
				{
					axSigIDp1.SetLowResInclusion(true);
					// Same path rule. A four-letter ".tiff" extension would leave a stray "." in
					// the name.
					strLow = dlg.FileName.Substring(0,dlg.FileName.Length-4) + "lowres";
					axSigIDp1.SetLowResInclusionFilepath(strLow);
				}
				else
				{
					axSigIDp1.SetLowResInclusion(false);
				}
				ret = axSigIDp1.CreateTif(dlg.FileName);
				if (ret == 1)
				{
					MessageBox.Show("File saved successfully.", "");
				}
				else if (ret == 2)
				{
					MessageBox.Show("User has canceled operation.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show("Error saving file.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void Combo1_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			// This event is attached after the designer sets the text to "2000", so that default
			// is not sent to the control until the user picks an entry from the list.
			axSigIDp1.SetDialogDelay(Convert.ToInt32(Combo1.Text));		
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e) 
		{
			// This runs whether or not the device was initialized. Its result is ignored, and
			// closing the form is never cancelled.
			axSigIDp1.CloseDevice();		
		}

		private void cmdBmpBuffer_Click(object sender, System.EventArgs e) 
		{
			byte[] bmpByteArray;
			byte[] bmpByteArrayLow;
			string strLowFname;
			FileStream fStream;
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Save Fingerprint BMP";
			dlg.Filter = "BMP Files (*.bmp)|*.bmp";
			dlg.FilterIndex = 1;
			dlg.ShowDialog();

			if (dlg.FileName.Length != 0) 
			{
				// Inclusion is set before BmpBufferBytes is called, so the capture is made with
				// the current checkbox state.
				if (chkLowRes.Checked)
					axSigIDp1.SetLowResInclusion(true);
				else
					axSigIDp1.SetLowResInclusion(false);

                    // Captures a print through the control and returns the image bytes. A null
                    // return means the user closed the capture window, and then no file is written.
                    bmpByteArray = (byte[])axSigIDp1.BmpBufferBytes();
                    if (bmpByteArray != null)
                    {
                        // FileMode.Create overwrites any existing file at the chosen path.
                        fStream = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                        fStream.Write(bmpByteArray, 0, bmpByteArray.Length);
                        fStream.Close();

                        if (chkLowRes.Checked)
                        {
                            // The low-resolution bytes are fetched only after the main image is
                            // written. Their name cuts four characters and appends "lowres.bmp",
                            // so "C:\print.bmp" becomes "C:\printlowres.bmp". No path is given to
                            // the control here; the form writes this file itself.
                            bmpByteArrayLow = (byte[])axSigIDp1.BmpBufferBytesLowRes();
                            strLowFname = dlg.FileName.Substring(0, dlg.FileName.Length - 4) + "lowres.bmp";
                            fStream = new FileStream(strLowFname, FileMode.Create, FileAccess.Write, FileShare.None);
                            fStream.Write(bmpByteArrayLow, 0, bmpByteArrayLow.Length);
                            fStream.Close();
                        }
                    }
                    else
                    {
                        // This message is shown when the control returns no buffer, and in that
                        // case neither file is written.
                        MessageBox.Show("You have closed the capture window.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
            }

		}
	}
}
