// Stand-in for LibRawWrapper, the .NET wrapper around the LibRaw library, which no registry serves.
// It hands the decoding to Magick.NET, whose ImageMagick reads camera RAW files through LibRaw.
using System;
using System.IO;
using ImageMagick;

namespace LibRawWrapper
{
    public class RawImage : IDisposable
    {
        private MagickImage image;

        private RawImage(MagickImage image)
        {
            this.image = image;
        }

        public static RawImage FromFile(String filename)
        {
            // Open by path so ImageMagick picks the RAW decoder itself, throws when the file is no image
            return new RawImage(new MagickImage(filename));
        }

        public Stream ToBitmapStream()
        {
            // Write the decoded picture as BMP, rewound for the reader
            MemoryStream ms = new MemoryStream();
            image.Write(ms, MagickFormat.Bmp);
            ms.Position = 0;
            return ms;
        }

        public void Dispose()
        {
            image.Dispose();
        }
    }
}
