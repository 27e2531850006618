// Stand-in for the fingerprint capture ActiveX control and its sensor, which can't be had here:
// there is no COM and no device. The sensor is the image file named by the environment variable
// SIGIDP_SENSOR, and a capture shows it in a small window that closes itself after the dialog delay.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace AxSIGIDPLib
{
	public class AxSigIDp : Control, System.ComponentModel.ISupportInitialize
	{
		private bool open;
		private int delay = 2000;
		private bool lowRes;
		private string lowResPath;
		private Bitmap capture;

		public AxHost.State OcxState { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		// 0 opens the device; 1 means no device is connected, that is, no sensor image.
		public int InitDevice()
		{
			open = File.Exists(Environment.GetEnvironmentVariable("SIGIDP_SENSOR"));
			return open ? 0 : 1;
		}

		// 0 closes the open device; 1 means none was open.
		public int CloseDevice()
		{
			if (!open)
				return 1;
			open = false;
			return 0;
		}

		public void SetDialogDelay(int milliseconds)
		{
			delay = milliseconds;
		}

		public int GetDialogDelay()
		{
			return delay;
		}

		public void SetLowResInclusion(bool include)
		{
			lowRes = include;
		}

		public void SetLowResInclusionFilepath(string path)
		{
			lowResPath = path;
		}

		public int CreateBmp(string path)
		{
			return Create(path, ImageFormat.Bmp, ".bmp");
		}

		public int CreateJpg(string path)
		{
			return Create(path, ImageFormat.Jpeg, ".jpg");
		}

		public int CreateTif(string path)
		{
			return Create(path, ImageFormat.Tiff, ".tif");
		}

		// The print as BMP file bytes, or null when the capture window was closed by hand.
		public object BmpBufferBytes()
		{
			capture = CapturePrint();
			return capture == null ? null : Bytes(capture);
		}

		// The half-size copy of the last BmpBufferBytes capture, when low-res inclusion is on.
		public object BmpBufferBytesLowRes()
		{
			if (!lowRes)
				return null;
			using (Bitmap low = LowRes(capture))
				return Bytes(low);
		}

		// 1 saved, 2 the capture was cancelled, 0 an error.
		private int Create(string path, ImageFormat format, string extension)
		{
			try
			{
				using (Bitmap print = CapturePrint())
				{
					if (print == null)
						return 2;
					print.Save(path, format);
					if (lowRes)
						using (Bitmap low = LowRes(print))
							low.Save(lowResPath + extension, format);
				}
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		// Reads the print from the sensor and shows it until the dialog delay ends; null when the
		// window is closed by hand before then.
		private Bitmap CapturePrint()
		{
			if (!open)
				throw new InvalidOperationException("No fingerprint device is open.");
			Bitmap print;
			using (Image sensor = Image.FromFile(Environment.GetEnvironmentVariable("SIGIDP_SENSOR")))
				print = new Bitmap(sensor);
			using (Form window = new Form())
			using (Timer timer = new Timer())
			{
				window.Text = "Capture";
				window.ClientSize = new Size(160, 200);
				window.BackgroundImage = print;
				window.BackgroundImageLayout = ImageLayout.Zoom;
				timer.Interval = Math.Max(1, delay);
				timer.Tick += delegate { window.DialogResult = DialogResult.OK; };
				timer.Start();
				if (window.ShowDialog() == DialogResult.OK)
					return print;
			}
			print.Dispose();
			return null;
		}

		private static Bitmap LowRes(Bitmap print)
		{
			return new Bitmap(print, print.Width / 2, print.Height / 2);
		}

		private static byte[] Bytes(Bitmap image)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Bmp);
				return stream.ToArray();
			}
		}
	}
}
