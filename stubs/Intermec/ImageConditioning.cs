// Stand-in for the Intermec Developer Library's Intermec.DataCollection.ImageConditioning: the
// settings that turn what the imager saw into the document image that it hands over (DocumentCapture
// derives from it). Condition writes the picture as OutputCompression says (DoNot: BMP, Jpeg: JPEG
// at OutputCompressionQuality, Png: PNG), in grey (ColorMode has the one value GrayScale). The
// other settings have only the values Auto or Off, which change nothing here; they are kept as
// given.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Intermec.DataCollection
{
    public class ImageConditioning
    {
        public enum OutputCompressionValue { DoNot, Jpeg, Png }
        public enum ColorModeValue { GrayScale }
        public enum ColorModeBrightnessThresholdValue { Auto }
        public enum TextEnhancementValue { Auto }
        public enum NoiseReductionValue { Off }
        public enum ImageRotationValue { Auto }
        public enum ImageLightingCorrectionValue { Auto }

        public OutputCompressionValue OutputCompression { get; set; }
        public int OutputCompressionQuality { get; set; } = 100;
        public ColorModeValue ColorMode { get; set; }
        public ColorModeBrightnessThresholdValue ColorModeBrightnessThreshold { get; set; }
        public TextEnhancementValue TextEnhancement { get; set; }
        public NoiseReductionValue NoiseReduction { get; set; }
        public ImageRotationValue ImageRotation { get; set; }
        public ImageLightingCorrectionValue ImageLightingCorrection { get; set; }

        // Writes the picture in file source as a new file in folder; returns its path.
        internal string Condition(string source, string folder)
        {
            if (!File.Exists(source))
                throw new FileNotFoundException("There is no picture file " + source + ".");
            Directory.CreateDirectory(folder);
            string extension = OutputCompression == OutputCompressionValue.DoNot ? ".bmp" : OutputCompression == OutputCompressionValue.Jpeg ? ".jpg" : ".png";
            string target = Path.Combine(folder, "document-" + Guid.NewGuid().ToString("N") + extension);
            using (Image picture = Image.FromFile(source))
            using (Bitmap result = new Bitmap(picture.Width, picture.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(result))
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    // Each of red, green and blue becomes the picture's brightness.
                    attributes.SetColorMatrix(new ColorMatrix(new[]
                    {
                        new[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                        new[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                        new[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                        new[] { 0f, 0, 0, 1, 0 },
                        new[] { 0f, 0, 0, 0, 1 }
                    }));
                    g.Clear(Color.White);
                    g.DrawImage(picture, new Rectangle(0, 0, picture.Width, picture.Height), 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel, attributes);
                }
                if (OutputCompression == OutputCompressionValue.Jpeg)
                {
                    ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    using (EncoderParameters parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)OutputCompressionQuality);
                        result.Save(target, jpeg, parameters);
                    }
                }
                else
                {
                    result.Save(target, OutputCompression == OutputCompressionValue.DoNot ? ImageFormat.Bmp : ImageFormat.Png);
                }
            }
            return target;
        }
    }
}
