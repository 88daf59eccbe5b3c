/*
 * Holds crop-and-zoom settings as public fields, checks them and turns the input into a file list,
 * and computes a centred crop rectangle of a given aspect ratio. ValidateParams must run before
 * _files is read, since only it fills that array. CalculateBestCrop is static and works from
 * dimensions alone.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

#endregion

namespace PhotoUtils
{
	internal class CropperZoomer
	{
		public string _inFile = "";
		public int _aspectX = 1;
		public int _aspectY = 1;
		public int _numPics = 1;
		public int _minPercent = 100;
		public int _maxPercent = 100;
		public bool _applyToFolder = false;
		public Rectangle _croprect = Rectangle.Empty;
		public int _sizeX = 0;
		public int _sizeY = 0;
		public bool _allowRotate;
		private string[] _files;

		/// <summary>
		/// Takes the largest width and height that fit pt at aspectX:aspectY, using integer
		/// division, and centres them. For 4000x3000 at 16:9, w = min(4000, 5333) = 4000 and h =
		/// min(3000, 2250) = 2250, giving X = 0 and Y = 375. A zero aspect value throws
		/// DivideByZeroException.
		/// </summary>
		public static Rectangle CalculateBestCrop(Point pt, int aspectX, int aspectY)
		{
			int w = Math.Min(pt.X, pt.Y * aspectX / aspectY);
			int h = Math.Min(pt.Y, pt.X * aspectY / aspectX);

			var r = new Rectangle(0, 0, w, h);
			r.X = (pt.X - r.Width) / 2;
			r.Y = (pt.Y - r.Height) / 2;

			return r;
		}

		public static Rectangle CalculateBestCrop(Image image, int aspectX, int aspectY)
		{
			var pt = new Point(image.Width, image.Height);
			return CalculateBestCrop(pt, aspectX, aspectY);
		}

		public void ValidateParams()
		{
			// Folder mode takes the top-level files of _inFile when it is a directory, otherwise
			// those of its parent directory.
			if (_applyToFolder)
			{
				if (Directory.Exists(this._inFile))
				{
					_files = Directory.GetFiles(this._inFile);
				}
				else if (Directory.Exists(Path.GetDirectoryName(this._inFile)))
				{
					_files = Directory.GetFiles(Path.GetDirectoryName(this._inFile));
				}
				else
				{
					throw new ArgumentException("Invalid input directory specified");
				}
			}
			else if (File.Exists(this._inFile))
			{
				_files = new string[1];
				_files[0] = this._inFile;
			}
			else
			{
				throw new ArgumentException("Invalid input file specified");
			}
			// Runs after _files is set, so a failure here still leaves the file list filled.
			if (this._aspectX <= 0 || this._aspectY <= 0)
			{
				throw new ArgumentException("Invalid aspect ratio specified");
			}
			if (this._numPics <= 0)
			{
				throw new ArgumentException("Invalid NumPics specified");
			}
		}

		#region Private Utilities

		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			// Get image codecs for all image formats
			encoders = ImageCodecInfo.GetImageEncoders();

			// Find the correct image codec
			for (j = 0; j < encoders.Length; ++j)
			{
				if (encoders[j].MimeType == mimeType)
				{
					return encoders[j];
				}
			}
			return null;
		}

		#endregion
	}
}
