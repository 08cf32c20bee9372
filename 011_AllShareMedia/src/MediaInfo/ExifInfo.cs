/*
 * Holds image metadata in a mutable object, mostly as strings, plus a rating, a rotation and a
 * latitude and longitude, which callers fill after construction. The constructor starts every
 * string at empty and every number at zero. CorrectionDegree is not stored but is worked out from
 * RotationDegree on each read. ToString prints a short multi-line summary of a dozen fields. The
 * static ConvertCoordinate turns a raw three-part coordinate array into decimal degrees.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;

namespace AllShare.Media.MediaInfo
{
    public class ExifInfo
    {

        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Orientation { get; set; }
        public int Rating { get; set; }
        public string RelatedSoundFile { get; set; }

		// This is a legit value based on EXIF
		// http://msdn.microsoft.com/en-us/library/ms774540(VS.85).aspx
		public Rotation RotationDegree { get; set; }

        /// <summary>
        /// Gives the rotation that undoes RotationDegree, so the two together make a full turn. For
        /// example, Rotate90 maps to Rotate270 (90 + 270 = 360) and Rotate180 maps to itself; any
        /// other value, Rotate0 included, gives Rotate0.
        /// </summary>
        public Rotation CorrectionDegree 
        {
            get
            {
                if (this.RotationDegree == Rotation.Rotate90)
                    return Rotation.Rotate270;
                else if (this.RotationDegree == Rotation.Rotate180)
                    return Rotation.Rotate180;
                else if (this.RotationDegree == Rotation.Rotate270)
                    return Rotation.Rotate90;
                else
                    return Rotation.Rotate0;
            }
            private set
            {
            }
        }


        public string Software { get; set; }
        public string DateAndTime { get; set; }
        public string YCbCrPositioning { get; set; }
        public string Compression { get; set; }
        public string x_Resolution { get; set; }
        public string y_Resolution { get; set; }
        public string ResolutionUnit { get; set; }
        public string ExposureTime { get; set; }
        public string FNumber { get; set; }
        public string ExposureProgram { get; set; }
        public string ExifVersion { get; set; }
        public string DateAndTimeOriginal { get; set; }
        public string DateAndTimeDigitized { get; set; }
        public string ComponentsConfiguration { get; set; }
        public string CompressedBitsPerPixel { get; set; }
        public string ExposureBias { get; set; }
        public string MaxApertureValue { get; set; }
        public string MeteringMode { get; set; }
        public string Flash { get; set; }
        public string FocalLength { get; set; }
        public string MakerNote { get; set; }
        public string FlashPixVersion { get; set; }
        public string ColorSpace { get; set; }
        public string PixelXDimension { get; set; }
        public string PixelYDimension { get; set; }
        public string FileSource { get; set; }
        public string InteroperabilityIndex { get; set; }
        public string InteroperabilityVersion { get; set; }
        public string Author { get; set; }
        public string Comment { get; set; }
        public string Copyright { get; set; }
        public string DateTaken { get; set; }
        public string Location { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Strings start as string.Empty rather than null, so a caller can read, compare or
        /// concatenate any text property before the metadata is filled in without a null check.
        /// </summary>
        public ExifInfo()
        {
			this.Manufacturer = string.Empty;
			this.Model = string.Empty;
			this.Orientation = string.Empty;
            // Rotate0 also makes CorrectionDegree Rotate0 until a real rotation is assigned.
            this.RotationDegree = Rotation.Rotate0;
			this.Software = string.Empty;
			this.DateAndTime = string.Empty;
			this.YCbCrPositioning = string.Empty;
			this.Compression = string.Empty;
			this.x_Resolution = string.Empty;
			this.y_Resolution = string.Empty;
			this.ResolutionUnit = string.Empty;
			this.ExposureTime = string.Empty;
			this.FNumber = string.Empty;
			this.ExposureProgram = string.Empty;
			this.ExifVersion = string.Empty;
			this.DateAndTimeOriginal = string.Empty;
			this.DateAndTimeDigitized = string.Empty;
			this.ComponentsConfiguration = string.Empty;
			this.CompressedBitsPerPixel = string.Empty;
			this.ExposureBias = string.Empty;
			this.MaxApertureValue = string.Empty;
			this.MeteringMode = string.Empty;
			this.Flash = string.Empty;
			this.FocalLength = string.Empty;
			this.MakerNote = string.Empty;
			this.FlashPixVersion = string.Empty;
			this.ColorSpace = string.Empty;
			this.PixelXDimension = string.Empty;
			this.PixelYDimension = string.Empty;
			this.FileSource = string.Empty;
			this.InteroperabilityIndex = string.Empty;
			this.InteroperabilityVersion = string.Empty;
			this.Author = string.Empty;
			this.Comment = string.Empty;
			this.Copyright = string.Empty;
			this.DateTaken = string.Empty;
			this.Location = string.Empty;
			this.Title = string.Empty;
			this.Subject = string.Empty;
			this.RelatedSoundFile = string.Empty;
            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Rating = 0;
        }

        /// <summary>
        /// Writes only twelve of the properties, one "Label: value" line each, in the fixed order
        /// below. An empty value still produces its label followed by a line break, so the output
        /// always has twelve lines.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Title: "); sb.AppendLine(Title);
            sb.Append("Subject: "); sb.AppendLine(Subject);
            sb.Append("Author: "); sb.AppendLine(Author);
            sb.Append("Manufacturer: "); sb.AppendLine(Manufacturer);
            sb.Append("Copyright: "); sb.AppendLine(Copyright);
            sb.Append("Compression: "); sb.AppendLine(Compression);
            sb.Append("RelatedSoundFile: "); sb.AppendLine(RelatedSoundFile);
            sb.Append("DateTaken: "); sb.AppendLine(DateTaken);
            sb.Append("DateAndTimeOriginal: "); sb.AppendLine(DateAndTimeOriginal);
            sb.Append("DateAndTimeDigitized: "); sb.AppendLine(DateAndTimeDigitized);
            sb.Append("Model: "); sb.AppendLine(Model);
            sb.Append("Software: "); sb.AppendLine(Software);

            return sb.ToString();
        }

        /// <summary>
        /// Expects at least three entries: degrees, minutes and seconds. A shorter array throws
        /// IndexOutOfRangeException. The parts are combined as degrees + minutes/60 + seconds/3600.
        /// </summary>
        public static double ConvertCoordinate(UInt64[] coordinates)
        {
            // A fixed offset is subtracted from each raw entry, and only the remainder is used as
            // the component's value.
            int degree = (int)(coordinates[0] - 0x100000000);
            int minute = (int)(coordinates[1] - 0x100000000);
            // The seconds remainder is divided by 100, so a remainder of 4500 counts as 45.00
            // seconds.
            double second = ((double)(coordinates[2] - 0x6400000000)) / 100;
            // Example: degree 37, minute 30, second 45.00 gives 37 + 0.5 + 0.0125 = 37.5125.
            double doubleValue = degree + minute / 60d + second / 3600d;
            // Multiplying by one million, flooring and dividing back cuts the result to six
            // decimal places instead of rounding it. For example, 37.5125004 becomes 37.5125.
            return (Math.Floor(doubleValue * 1000000)) / 1000000;
        }
    }
}
