/*
 * Photo media element that overrides the base model's CameraModel, ExposureTime, Format, FValue,
 * ISOValue, Latitude, Longitude and MediaImageSource as plain auto-properties, each storing its
 * own value with no change notification.
 */
namespace AllShareCore.Models
{
    using System.Windows.Media.Imaging;

    public class PhotoElementModel : MediaElementModel
    {
        public override string CameraModel { get; set; }

        public override string ExposureTime { get; set; }

        public override string Format { get; set; }

        public override string FValue { get; set; }

        public override string ISOValue { get; set; }

        public override string Latitude { get; set; }

        public override string Longitude { get; set; }

        public override System.Windows.Media.Imaging.BitmapSource MediaImageSource { get; set; }
    }
}
