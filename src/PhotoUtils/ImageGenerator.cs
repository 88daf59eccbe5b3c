/*
 * Loads one image file into a shared working bitmap and then reads and writes text metadata tags
 * on it. The bitmap is either scaled so its longer side matches a target size or kept at full size
 * with its property items copied. It is saved as JPEG. A load call, GenerateImage(int) or
 * LoadOriginalImage, must come before the metadata properties or the instance SaveJpeg overloads,
 * since all of them use _generatedImage. The static SaveJpeg and the obsolete GenerateImage work
 * without that state. SaveJpeg() overwrites the input through a temporary file and then reloads
 * it, which replaces the working bitmap.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

#endregion

namespace PhotoUtils
{
	internal class ImageGenerator
	{
		#region Private Enum PropertyTagType

		/// <summary>
		/// Type codes written into PropertyItem.Type. The setter below uses Byte for Unicode
		/// strings and ASCII otherwise.
		/// </summary>
		private enum PropertyTagType
		{
			PropertyTagTypeLong = 4,
			PropertyTagTypeShort = 3,
			PropertyTagTypeRational = 5,
			PropertyTagTypeUndefined = 7,
			PropertyTagTypeSLONG = 9,
			PropertyTagTypeSRational = 10,
			PropertyTagTypeByte = 1,
			PropertyTagTypeASCII = 2,
		}

		/// <summary>
		/// Tag ids for PropertyItem.Id. Members are cast to int where they are passed to the
		/// property-item calls.
		/// </summary>
		private enum PropertyTagID
		{
			PropertyTagExifIFD = 34665,
			PropertyTagGpsIFD = 34853,
			PropertyTagNewSubfileType = 254,
			PropertyTagSubfileType = 255,
			PropertyTagImageWidth = 256,
			PropertyTagImageHeight = 257,
			PropertyTagBitsPerSample = 258,
			PropertyTagCompression = 259,
			PropertyTagPhotometricInterp = 262,
			PropertyTagThreshHolding = 263,
			PropertyTagCellWidth = 264,
			PropertyTagCellHeight = 265,
			PropertyTagFillOrder = 266,
			PropertyTagDocumentName = 269,
			PropertyTagImageDescription = 270,
			PropertyTagEquipMake = 271,
			PropertyTagEquipModel = 272,
			PropertyTagStripOffsets = 273,
			PropertyTagOrientation = 274,
			PropertyTagSamplesPerPixel = 277,
			PropertyTagRowsPerStrip = 278,
			PropertyTagStripBytesCount = 279,
			PropertyTagMinSampleValue = 280,
			PropertyTagMaxSampleValue = 281,
			PropertyTagXResolution = 282,
			PropertyTagYResolution = 283,
			PropertyTagPlanarConfig = 284,
			PropertyTagPageName = 285,
			PropertyTagXPosition = 286,
			PropertyTagYPosition = 287,
			PropertyTagFreeOffset = 288,
			PropertyTagFreeByteCounts = 289,
			PropertyTagGrayResponseUnit = 290,
			PropertyTagGrayResponseCurve = 291,
			PropertyTagT4Option = 292,
			PropertyTagT6Option = 293,
			PropertyTagResolutionUnit = 296,
			PropertyTagPageNumber = 297,
			PropertyTagTransferFuncition = 301,
			PropertyTagSoftwareUsed = 305,
			PropertyTagDateTime = 306,
			PropertyTagArtist = 315,
			PropertyTagHostComputer = 316,
			PropertyTagPredictor = 317,
			PropertyTagWhitePoint = 318,
			PropertyTagPrimaryChromaticities = 319,
			PropertyTagColorMap = 320,
			PropertyTagHalftoneHints = 321,
			PropertyTagTileWidth = 322,
			PropertyTagTileLength = 323,
			PropertyTagTileOffset = 324,
			PropertyTagTileByteCounts = 325,
			PropertyTagInkSet = 332,
			PropertyTagInkNames = 333,
			PropertyTagNumberOfInks = 334,
			PropertyTagDotRange = 336,
			PropertyTagTargetPrinter = 337,
			PropertyTagExtraSamples = 338,
			PropertyTagSampleFormat = 339,
			PropertyTagSMinSampleValue = 340,
			PropertyTagSMaxSampleValue = 341,
			PropertyTagTransferRange = 342,
			PropertyTagJPEGProc = 512,
			PropertyTagJPEGInterFormat = 513,
			PropertyTagJPEGInterLength = 514,
			PropertyTagJPEGRestartInterval = 515,
			PropertyTagJPEGLosslessPredictors = 517,
			PropertyTagJPEGPointTransforms = 518,
			PropertyTagJPEGQTables = 519,
			PropertyTagJPEGDCTables = 520,
			PropertyTagJPEGACTables = 521,
			PropertyTagYCbCrCoefficients = 529,
			PropertyTagYCbCrSubsampling = 530,
			PropertyTagYCbCrPositioning = 531,
			PropertyTagREFBlackWhite = 532,
			PropertyTagICCProfile = 34675,
			PropertyTagGamma = 769,
			PropertyTagICCProfileDescriptor = 770,
			PropertyTagSRGBRenderingIntent = 771,
			PropertyTagImageTitle = 800,
			PropertyTagCopyright = 33432,
			PropertyTagResolutionXUnit = 20481,
			PropertyTagResolutionYUnit = 20482,
			PropertyTagResolutionXLengthUnit = 20483,
			PropertyTagResolutionYLengthUnit = 20484,
			PropertyTagPrintFlags = 20485,
			PropertyTagPrintFlagsVersion = 20486,
			PropertyTagPrintFlagsCrop = 20487,
			PropertyTagPrintFlagsBleedWidth = 20488,
			PropertyTagPrintFlagsBleedWidthScale = 20489,
			PropertyTagHalftoneLPI = 20490,
			PropertyTagHalftoneLPIUnit = 20491,
			PropertyTagHalftoneDegree = 20492,
			PropertyTagHalftoneShape = 20493,
			PropertyTagHalftoneMisc = 20494,
			PropertyTagHalftoneScreen = 20495,
			PropertyTagJPEGQuality = 20496,
			PropertyTagGridSize = 20497,
			PropertyTagThumbnailFormat = 20498,
			PropertyTagThumbnailWidth = 20499,
			PropertyTagThumbnailHeight = 20500,
			PropertyTagThumbnailColorDepth = 20501,
			PropertyTagThumbnailPlanes = 20502,
			PropertyTagThumbnailRawBytes = 20503,
			PropertyTagThumbnailSize = 20504,
			PropertyTagThumbnailCompressedSize = 20505,
			PropertyTagColorTransferFunction = 20506,
			PropertyTagThumbnailData = 20507,
			PropertyTagThumbnailImageWidth = 20512,
			PropertyTagThumbnailImageHeight = 20513,
			PropertyTagThumbnailBitsPerSample = 20514,
			PropertyTagThumbnailCompression = 20515,
			PropertyTagThumbnailPhotometricInterp = 20516,
			PropertyTagThumbnailImageDescription = 20517,
			PropertyTagThumbnailEquipMake = 20518,
			PropertyTagThumbnailEquipModel = 20519,
			PropertyTagThumbnailStripOffsets = 20520,
			PropertyTagThumbnailOrientation = 20521,
			PropertyTagThumbnailSamplesPerPixel = 20522,
			PropertyTagThumbnailRowsPerStrip = 20523,
			PropertyTagThumbnailStripBytesCount = 20524,
			PropertyTagThumbnailResolutionX = 20525,
			PropertyTagThumbnailResolutionY = 20526,
			PropertyTagThumbnailPlanarConfig = 20527,
			PropertyTagThumbnailResolutionUnit = 20528,
			PropertyTagThumbnailTransferFunction = 20529,
			PropertyTagThumbnailSoftwareUsed = 20530,
			PropertyTagThumbnailDateTime = 20531,
			PropertyTagThumbnailArtist = 20532,
			PropertyTagThumbnailWhitePoint = 20533,
			PropertyTagThumbnailPrimaryChromaticities = 20534,
			PropertyTagThumbnailYCbCrCoefficients = 20535,
			PropertyTagThumbnailYCbCrSubsampling = 20536,
			PropertyTagThumbnailYCbCrPositioning = 20537,
			PropertyTagThumbnailRefBlackWhite = 20538,
			PropertyTagThumbnailCopyRight = 20539,
			PropertyTagLuminanceTable = 20624,
			PropertyTagChrominanceTable = 20625,
			PropertyTagFrameDelay = 20736,
			PropertyTagLoopCount = 20737,
			PropertyTagPixelUnit = 20752,
			PropertyTagPixelPerUnitX = 20753,
			PropertyTagPixelPerUnitY = 20754,
			PropertyTagPaletteHistogram = 20755,
			PropertyTagExifExposureTime = 33434,
			PropertyTagExifFNumber = 33437,
			PropertyTagExifExposureProg = 34850,
			PropertyTagExifSpectralSense = 34852,
			PropertyTagExifISOSpeed = 34855,
			PropertyTagExifOECF = 34856,
			PropertyTagExifVer = 36864,
			PropertyTagExifDTOrig = 36867,
			PropertyTagExifDTDigitized = 36868,
			PropertyTagExifCompConfig = 37121,
			PropertyTagExifCompBPP = 37122,
			PropertyTagExifShutterSpeed = 37377,
			PropertyTagExifAperture = 37378,
			PropertyTagExifBrightness = 37379,
			PropertyTagExifExposureBias = 37380,
			PropertyTagExifMaxAperture = 37381,
			PropertyTagExifSubjectDist = 37382,
			PropertyTagExifMeteringMode = 37383,
			PropertyTagExifLightSource = 37384,
			PropertyTagExifFlash = 37385,
			PropertyTagExifFocalLength = 37386,
			PropertyTagExifMakerNote = 37500,
			PropertyTagExifUserComment = 37510,
			PropertyTagExifDTSubsec = 37520,
			PropertyTagExifDTOrigSS = 37521,
			PropertyTagExifDTDigSS = 37522,
			PropertyTagExifFPXVer = 40960,
			PropertyTagExifColorSpace = 40961,
			PropertyTagExifPixXDim = 40962,
			PropertyTagExifPixYDim = 40963,
			PropertyTagExifRelatedWav = 40964,
			PropertyTagExifInterop = 40965,
			PropertyTagExifFlashEnergy = 41483,
			PropertyTagExifSpatialFR = 41484,
			PropertyTagExifFocalXRes = 41486,
			PropertyTagExifFocalYRes = 41487,
			PropertyTagExifFocalResUnit = 41488,
			PropertyTagExifSubjectLoc = 41492,
			PropertyTagExifExposureIndex = 41493,
			PropertyTagExifSensingMethod = 41495,
			PropertyTagExifFileSource = 41728,
			PropertyTagExifSceneType = 41729,
			PropertyTagExifCfaPattern = 41730,
			PropertyTagGpsVer = 0,
			PropertyTagGpsLatitudeRef = 1,
			PropertyTagGpsLatitude = 2,
			PropertyTagGpsLongitudeRef = 3,
			PropertyTagGpsLongitude = 4,
			PropertyTagGpsAltitudeRef = 5,
			PropertyTagGpsAltitude = 6,
			PropertyTagGpsGpsTime = 7,
			PropertyTagGpsGpsSatellites = 8,
			PropertyTagGpsGpsStatus = 9,
			PropertyTagGpsGpsMeasureMode = 10,
			PropertyTagGpsGpsDop = 11,
			PropertyTagGpsSpeedRef = 12,
			PropertyTagGpsSpeed = 13,
			PropertyTagGpsTrackRef = 14,
			PropertyTagGpsTrack = 15,
			PropertyTagGpsImgDirRef = 16,
			PropertyTagGpsImgDir = 17,
			PropertyTagGpsMapDatum = 18,
			PropertyTagGpsDestLatRef = 19,
			PropertyTagGpsDestLat = 20,
			PropertyTagGpsDestLongRef = 21,
			PropertyTagGpsDestLong = 22,
			PropertyTagGpsDestBearRef = 23,
			PropertyTagGpsDestBear = 24,
			PropertyTagGpsDestDistRef = 25,
			PropertyTagGpsDestDist = 26,
		}

		#endregion

		private string _inputFilename;
		/// <summary>
		/// Working bitmap shared by every load, metadata and instance save method. It is null until
		/// GenerateImage(int) or LoadOriginalImage runs.
		/// </summary>
		private Bitmap _generatedImage;

		#region Properties

		/// <summary>
		/// Returns the live bitmap, not a copy. SaveJpeg() disposes it and loads a replacement, so
		/// a reference taken before that call points at a disposed bitmap.
		/// </summary>
		public Bitmap GeneratedImage
		{
			get { return _generatedImage; }
		}

		#endregion

		/// <summary>
		/// Only stores the path; the file is not opened until a generate or load method runs.
		/// </summary>
		public ImageGenerator(string inputFilename)
		{
			_inputFilename = inputFilename;
		}

		~ImageGenerator()
		{
			_generatedImage = null;
		}

		#region Generation and File Operations

		/// <summary>
		/// Uses the same scaling as GenerateImage(int), but writes the result straight to
		/// outputFilename at the given JPEG quality and disposes it. _generatedImage is left
		/// untouched.
		/// </summary>
		[Obsolete]
		public void GenerateImage(string outputFilename, int size, int quality)
		{
			Bitmap outBitmap;
			try
			{
				var inBitmap = new Bitmap(_inputFilename);

				int width = inBitmap.Width;
				int height = inBitmap.Height;

				//determine the scaled dimensions
				Scale(ref width, ref height, size);

				//create a gdi+ bitmap that is the scaled size of original file
				outBitmap = new Bitmap(inBitmap, width, height);
				inBitmap.Dispose();
			}
			catch
			{
				// When reading or scaling fails, for example on an unreadable file, a blank size x
				// size bitmap is saved instead.
				outBitmap = new Bitmap(size, size);
			}

			//save the bitmap
			SaveJpeg(outBitmap, outputFilename, quality);
			outBitmap.Dispose();
		}

		/// <summary>
		/// Replaces _generatedImage with a resized copy of the input whose longer side equals size,
		/// keeping the aspect ratio. Images smaller than size are enlarged.
		/// </summary>
		public void GenerateImage(int size)
		{
			try
			{
				Bitmap inBitmap = new Bitmap(_inputFilename);
				int width = inBitmap.Width;
				int height = inBitmap.Height;

				//determine the scaled dimensions
				Scale(ref width, ref height, size);

				//create a gdi+ bitmap that is the scaled size of original file
				_generatedImage = new Bitmap(inBitmap, width, height);
				inBitmap.Dispose();
			}
			catch
			{
				// Fallback when loading or scaling throws: a blank square with sides of length
				// size.
				_generatedImage = new Bitmap(size, size);
			}
		}

		/// <summary>
		/// Decodes the input at full size into a new bitmap and copies its property items, so the
		/// disposed inImage is not needed afterwards.
		/// </summary>
		public void LoadOriginalImage()
		{
			using (Image inImage = Image.FromFile(_inputFilename))
			{
				//create a new BitMap the size of the original
				using (Graphics inGraphics = Graphics.FromImage(inImage))
				{
					// Building the bitmap from a Graphics of the source gives it the source's
					// resolution. DrawImage at 0,0 then draws the source at its pixel size instead
					// of rescaling it for a different DPI.
					_generatedImage = new Bitmap(inImage.Width, inImage.Height, inGraphics);
				}
				using (Graphics outGraphics = Graphics.FromImage(_generatedImage))
				{
					outGraphics.DrawImage(inImage, 0, 0);
				}

				//copy exif data
				foreach (int pid in inImage.PropertyIdList)
				{
					try
					{
						PropertyItem p = inImage.GetPropertyItem(pid);
						// Each item that cannot be read or set is skipped, so one bad tag does not
						// abort the load.
						_generatedImage.SetPropertyItem(p);
					}
					catch
					{
					}
				}
				return;
			}
		}

		/// <summary>
		/// Encodes the working bitmap at the given quality through the static overload. The source
		/// file's dates are not copied here.
		/// </summary>
		public void SaveJpeg(string filename, int quality)
		{
			//save the bitmap
			SaveJpeg(_generatedImage, filename, quality);
		}

		/// <summary>
		/// Saves as JPEG without a quality setting, then copies the source file's dates onto the
		/// new file.
		/// </summary>
		public void SaveJpeg(string filename)
		{
			//save the bitmap
			_generatedImage.Save(filename, ImageFormat.Jpeg);

			//copy date from the original file to the new file
			FileDateTime.CopyDateTime(_inputFilename, filename);
		}

		/// <summary>
		/// Replaces the input file with the current bitmap: save to the input path plus ".temp",
		/// dispose, delete the original, rename the temp file, then reload. Between Delete and Move
		/// the image exists only as the temp file. After the reload, _generatedImage holds the
		/// re-decoded JPEG, so metadata read later comes from the saved file. If LoadOriginalImage
		/// throws, _generatedImage stays null.
		/// </summary>
		public void SaveJpeg() //overwrite original file
		{
			//save to a temporary file
			_generatedImage.Save(_inputFilename + ".temp", ImageFormat.Jpeg);

			//dispose of the bitmap so the original file can be deleted
			_generatedImage.Dispose();
			_generatedImage = null;

			//delete .jpg
			File.Delete(_inputFilename);

			//Move .temp to .jpg
			File.Move(_inputFilename + ".temp", _inputFilename);

			//Reload the file
			LoadOriginalImage();
		}

		/// <summary>
		/// Looks up the JPEG encoder and saves with a single Quality parameter. The
		/// EncoderParameter constructor takes the quality as a long, hence the cast, and the JPEG
		/// encoder reads it on a 0 to 100 scale.
		/// </summary>
		public static void SaveJpeg(Image bitmap, string filename, int quality)
		{
			ImageCodecInfo jpegCodecInfo = ImageGenerator.GetEncoderInfo("image/jpeg");

			// Create an Encoder object based on the GUID 
			System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;

			EncoderParameter myEncoderParameter;
			var myEncoderParameters = new EncoderParameters(1);

			myEncoderParameter = new EncoderParameter(myEncoder, (long)quality);
			myEncoderParameters.Param[0] = myEncoderParameter;
			bitmap.Save(filename, jpegCodecInfo, myEncoderParameters);
		}

		#endregion

		#region EXIF File Thingies

		#region EXIF File Thingies (Public API)

		/// <summary>
		/// These accessors pass fixed tag ids and store text as UTF-16 bytes through the Unicode
		/// flag. The application name differs: it uses ASCII with the SoftwareUsed tag.
		/// </summary>
		public string ImageTitlePropertyItem
		{
			get { return GetStringPropertyItem(40091, true); }

			set { SetStringPropertyItem(40091, value, true); }
		}

		public string ImageSubjectPropertyItem
		{
			get { return GetStringPropertyItem(40095, true); }

			set { SetStringPropertyItem(40095, value, true); }
		}

		public string ImageKeywordsPropertyItem
		{
			get { return GetStringPropertyItem(40094, true); }

			set { SetStringPropertyItem(40094, value, true); }
		}

		public string ImageCommentsPropertyItem
		{
			get { return GetStringPropertyItem(40092, true); }

			set { SetStringPropertyItem(40092, value, true); }
		}

		public string ImageAuthorPropertyItem
		{
			get { return GetStringPropertyItem(40093, true); }

			set { SetStringPropertyItem(40093, value, true); }
		}

		public string ImageApplicationNamePropertyItem
		{
			get { return GetStringPropertyItem((int)PropertyTagID.PropertyTagSoftwareUsed, false); }

			set { SetStringPropertyItem((int)PropertyTagID.PropertyTagSoftwareUsed, value, false); }
		}

		#endregion

		#region EXIF File Thingies (private)

		/// <summary>
		/// Decodes the tag's bytes as UTF-16 or ASCII. A missing tag or a null working bitmap
		/// throws, and the swallowed exception leaves the empty-string result. Any trailing zero
		/// bytes stored in the value stay in the returned string.
		/// </summary>
		private string GetStringPropertyItem(int propertyId, bool unicode)
		{
			var ue = new UnicodeEncoding();
			var ae = new ASCIIEncoding();
			var b = "";
			try
			{
				PropertyItem p = _generatedImage.GetPropertyItem(propertyId);
				b = unicode ? ue.GetString(p.Value) : ae.GetString(p.Value);
			}
			catch
			{
			}
			return b;
		}

		private void SetStringPropertyItem(int propertyId, string newValue, bool unicode)
		{
			var ue = new UnicodeEncoding();
			var ae = new ASCIIEncoding();
			PropertyItem p;
			try
			{
				// An existing item keeps its own Type; only Value and Len are replaced below.
				p = _generatedImage.GetPropertyItem(propertyId);
			}
			catch
			{
				// PropertyItem cannot be constructed directly, so the first existing item serves
				// as a template and gets the new id and type. An image with no property items
				// makes this index throw.
				p = _generatedImage.GetPropertyItem(_generatedImage.PropertyIdList[0]); //Hack...I don't know what prop ids are valid
				p.Id = propertyId;
				p.Type = (short)(unicode ? PropertyTagType.PropertyTagTypeByte : PropertyTagType.PropertyTagTypeASCII);
			}
			// No terminating zero is appended. Len comes from the same encoding and string, so it
			// always matches the length of Value.
			p.Value = unicode ? ue.GetBytes(newValue) : ae.GetBytes(newValue);
			p.Len = unicode ? ue.GetByteCount(newValue) : ae.GetByteCount(newValue);
			_generatedImage.SetPropertyItem(p);
		}

		#endregion private

		#endregion

		#region Private Utilities

		/// <summary>
		/// Returns the first installed encoder whose MIME type matches exactly, case-sensitively,
		/// or null when none does.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			for (j = 0; j < encoders.Length; ++j)
			{
				if (encoders[j].MimeType == mimeType)
				{
					return encoders[j];
				}
			}
			return null;
		}

		/// <summary>
		/// Scales so the longer side becomes ScaleTo, keeping proportions with integer division.
		/// For 4000x3000 scaled to 800, Height = 800*3000/4000 = 600 and Width = 800. For 3000x4000
		/// the result is 600x800. A square takes the else branch. The products are computed in int
		/// before dividing.
		/// </summary>
		private void Scale(ref int Width, ref int Height, int ScaleTo)
		{
			// The non-short-circuit | evaluates all three tests; any non-positive value throws
			// ArgumentOutOfRangeException.
			if ((Width <= 0) | (Height <= 0) | (ScaleTo <= 0))
			{
				throw new ArgumentOutOfRangeException();
			}
			if (Height > Width)
			{
				Width = (ScaleTo * Width) / Height;
				Height = ScaleTo;
			}
			else
			{
				Height = (ScaleTo * Height) / Width;
				Width = ScaleTo;
			}
		}

		#endregion
	}
}
