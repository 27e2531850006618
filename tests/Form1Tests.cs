using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SigIDp_csharp_net.Tests
{
	// Drives a shown Form1 as a user does; each test draws its own sensor image.
	public class Form1Tests : IDisposable
	{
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

		private T Find<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, false)[0];
		}

		private string Disabled()
		{
			string names = "";
			foreach (Control control in form.Controls)
				if (!control.Enabled)
					names += " " + control.Name;
			return names.Trim();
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
					Form box = Application.OpenForms[Application.OpenForms.Count - 1];
					if (box == answered)
						return;
					if (box.GetType().Name == "MessageBoxForm")
					{
						text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
						box.Close();
					}
					else if (box.AcceptButton != null)
					{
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
				Find<Button>(button).PerformClick();
			}
			return text;
		}
	}
}
