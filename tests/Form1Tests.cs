/*
 * Drives Form1 through its buttons and checks the enabled controls, message texts and image files
 * each action leaves behind. The constructor writes a 40 by 60 PNG into a fresh temp directory,
 * points SIGIDP_SENSOR at it and shows the form, and Dispose removes both. Click answers every
 * modal window a button opens by polling Application.OpenForms from a UI timer, so each test runs
 * on one thread. SIGIDP_SENSOR is process-wide, so the assembly attribute turns off parallel test
 * runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AxSIGIDPLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SigIDp_csharp_net.Tests
{
	// Drives a shown Form1 as a user does; each test draws its own sensor image.
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own random directory and
		/// form.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly Form1 form = new Form1();

		public Form1Tests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("SIGIDP_SENSOR", Path.Combine(dir, "sensor.png"));
			using (Bitmap print = new Bitmap(40, 60))
			{
				using (Graphics g = Graphics.FromImage(print))
					g.FillEllipse(Brushes.Black, 5, 5, 30, 50);
				print.Save(Path.Combine(dir, "sensor.png"), ImageFormat.Png);
			}
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.Delete(dir, true);
		}

		[Fact]
		public void StartEnablesOnlyInitialize_AndInitializeOpensTheSensor()
		{
			Assert.Equal("chkLowRes cmdBmpBuffer cmdDelay cmdBmp cmdTif cmdJpg cmdClose", Disabled());
			Assert.Null(Click("cmdInit"));
			Assert.Equal("cmdInit", Disabled());
			Assert.Equal(Color.LawnGreen, Find<Label>("lblStatus").BackColor);
		}

		[Fact]
		public void InitializeWithoutSensor_WarnsAndLeavesTheRestDisabled()
		{
			// The file does not exist, so File.Exists in InitDevice fails and it returns 1.
			Environment.SetEnvironmentVariable("SIGIDP_SENSOR", Path.Combine(dir, "none.png"));
			Assert.StartsWith("Fingerprint device initialization failed!", Click("cmdInit"));
			Assert.Equal(Color.Transparent, Find<Label>("lblStatus").BackColor);
			Assert.Equal("chkLowRes cmdBmpBuffer cmdDelay cmdBmp cmdTif cmdJpg cmdClose", Disabled());
		}

		[Fact]
		public void CloseSensor_DisablesTheRestAgain()
		{
			Click("cmdInit");
			Assert.Null(Click("cmdClose"));
			Assert.Equal("chkLowRes cmdBmpBuffer cmdDelay cmdBmp cmdTif cmdJpg cmdClose", Disabled());
			Assert.Equal(Color.Transparent, Find<Label>("lblStatus").BackColor);
		}

		[Fact]
		public void PickedDelay_IsShownInSeconds()
		{
			Click("cmdInit");
			Pick("1500");
			Assert.Equal("The current delay is 1.5 seconds.", Click("cmdDelay"));
			Pick("1000");
			Assert.Equal("The current delay is 1 second.", Click("cmdDelay"));
		}

		[Theory]
		[InlineData("cmdJpg", "jpg")]
		[InlineData("cmdTif", "tif")]
		[InlineData("cmdBmp", "bmp")]
		public void SaveButton_SavesThePrint_AndTheLowResCopyOnlyWhenTicked(string button, string ext)
		{
			Click("cmdInit");
			Pick("0");
			Find<CheckBox>("chkLowRes").Checked = true;
			Assert.Equal("File saved successfully.", Click(button, Path.Combine(dir, "scan." + ext)));
			// The low-res copy is half size by integer division: 40/2 = 20 and 60/2 = 30.
			AssertImage(Path.Combine(dir, "scan." + ext), ext, 40, 60);
			AssertImage(Path.Combine(dir, "scanlowres." + ext), ext, 20, 30);

			File.Delete(Path.Combine(dir, "scanlowres." + ext));
			Find<CheckBox>("chkLowRes").Checked = false;
			Assert.Equal("File saved successfully.", Click(button, Path.Combine(dir, "next." + ext)));
			AssertImage(Path.Combine(dir, "next." + ext), ext, 40, 60);
			// sensor.png, scan and next make 3; scanlowres was deleted above, so a fourth file
			// would be a low-res copy of next.
			Assert.Equal(3, Directory.GetFiles(dir).Length);
		}

		[Theory]
		[InlineData("cmdJpg", "jpg")]
		[InlineData("cmdTif", "tif")]
		[InlineData("cmdBmp", "bmp")]
		public void SaveButton_CancelledOrFailedCapture_SavesNothing(string button, string ext)
		{
			Click("cmdInit");
			string path = Path.Combine(dir, "scan." + ext);
			// Closing the capture window by hand makes ShowDialog return something other than OK,
			// so Create returns 2.
			Assert.Equal("User has canceled operation.", Click(button, path, true));
			// A null path cancels the save dialog, and no message box follows.
			Assert.Null(Click(button));
			// The device stays open, but Image.FromFile now throws inside Create, which returns 0.
			File.Delete(Path.Combine(dir, "sensor.png"));
			Assert.Equal("Error saving file.", Click(button, path));
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void BmpBuffer_WritesThePrint_AndTheLowResCopyWhenTicked()
		{
			Click("cmdInit");
			Pick("0");
			Find<CheckBox>("chkLowRes").Checked = true;
			Assert.Null(Click("cmdBmpBuffer", Path.Combine(dir, "scan.bmp")));
			AssertImage(Path.Combine(dir, "scan.bmp"), "bmp", 40, 60);
			AssertImage(Path.Combine(dir, "scanlowres.bmp"), "bmp", 20, 30);
		}

		[Fact]
		public void BmpBuffer_ClosedCaptureWindow_WritesNoFile()
		{
			Click("cmdInit");
			Assert.Equal("You have closed the capture window.", Click("cmdBmpBuffer", Path.Combine(dir, "scan.bmp"), true));
			Assert.False(File.Exists(Path.Combine(dir, "scan.bmp")));
		}

		[Fact]
		public void ClosingTheWindow_ClosesTheSensor()
		{
			Click("cmdInit");
			AxSigIDp sensor = Find<AxSigIDp>("axSigIDp1");
			form.Close();
			// A nonzero result means no device was still open, so closing the form closed it.
			Assert.NotEqual(0, sensor.CloseDevice());
		}

		private T Find<T>(string name) where T : Control
		{
			// Searches direct children only; a missing name throws on the empty array.
			return (T)form.Controls.Find(name, false)[0];
		}

		private string Disabled()
		{
			string names = "";
			// Names come out in Controls order, which is the order the expected strings follow.
			foreach (Control control in form.Controls)
				if (!control.Enabled)
					names += " " + control.Name;
			return names.Trim();
		}

		private void Pick(string item)
		{
			ComboBox combo = Find<ComboBox>("Combo1");
			// An item that is not listed gives IndexOf -1, which clears the selection.
			combo.SelectedIndex = combo.Items.IndexOf(item);
		}

		private static void AssertImage(string path, string ext, int width, int height)
		{
			using (Image image = Image.FromFile(path))
			{
				Assert.Equal(ext == "jpg" ? ImageFormat.Jpeg : ext == "tif" ? ImageFormat.Tiff : ImageFormat.Bmp, image.RawFormat);
				Assert.Equal(new Size(width, height), image.Size);
			}
		}

		// Clicks the button and answers what opens: the save dialog with path (null cancels it), the
		// capture window by closing it when closeCapture, and the message box, whose text it returns.
		private string Click(string button, string path = null, bool closeCapture = false)
		{
			string text = null;
			Form answered = form;
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					// The newest modal window is last in OpenForms; answered skips a window
					// already handled that has not left the list yet.
					Form box = Application.OpenForms[Application.OpenForms.Count - 1];
					if (box == answered)
						return;
					if (box.GetType().Name == "MessageBoxForm")
					{
						// Reads the message box's private text field by reflection before closing
						// it.
						text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
						box.Close();
					}
					else if (box.AcceptButton != null)
					{
						// The save dialog is told apart by its AcceptButton; the capture window
						// has none.
						box.ActiveControl.Text = path;
						((Button)(path == null ? box.CancelButton : box.AcceptButton)).PerformClick();
					}
					else if (closeCapture)
						box.Close();
					else
						return;
					answered = box;
				};
				timer.Start();
				// PerformClick returns only after the handler and all its dialogs finish, so text
				// is final by the return.
				Find<Button>(button).PerformClick();
			}
			return text;
		}
	}
}
