// Stand-in for OpenCvSharp.Extensions.BitmapConverter (OpenCvSharp4.Extensions, not served): copies
// the pixels of a System.Drawing.Bitmap into a Mat and back, in the formats the real one takes
// (1bpp and 8bpp indexed -> 8UC1, 24bpp and 32bpp RGB -> 8UC3, 32bpp ARGB -> 8UC4).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Mat ToMat(this Bitmap src)
        {
            int channels;
            switch (src.PixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format8bppIndexed:
                    channels = 1;
                    break;
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format32bppRgb:
                    channels = 3;
                    break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                    channels = 4;
                    break;
                default:
                    throw new NotImplementedException("Not supported pixel format: " + src.PixelFormat);
            }
            int w = src.Width, h = src.Height;
            var dst = new Mat(h, w, MatType.CV_8UC(channels));
            var data = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, src.PixelFormat);
            try
            {
                int srcPixel = Image.GetPixelFormatSize(src.PixelFormat) / 8; // 0 for 1bpp
                var row = new byte[Math.Abs(data.Stride)];
                var outRow = new byte[w * channels];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                    {
                        if (srcPixel == 0)
                            outRow[x] = (byte)((row[x >> 3] >> (7 - (x & 7)) & 1) != 0 ? 255 : 0);
                        else
                            Buffer.BlockCopy(row, x * srcPixel, outRow, x * channels, channels);
                    }
                    Marshal.Copy(outRow, 0, dst.Ptr(y), outRow.Length);
                }
            }
            finally
            {
                src.UnlockBits(data);
            }
            return dst;
        }

        public static Bitmap ToBitmap(this Mat src)
        {
            PixelFormat format;
            switch (src.Channels())
            {
                case 1: format = PixelFormat.Format8bppIndexed; break;
                case 3: format = PixelFormat.Format24bppRgb; break;
                case 4: format = PixelFormat.Format32bppArgb; break;
                default: throw new ArgumentException("Number of channels must be 1, 3 or 4.", nameof(src));
            }
            if (src.Depth() != MatType.CV_8U)
                throw new ArgumentException("Depth of the image must be CV_8U.", nameof(src));
            int w = src.Width, h = src.Height;
            var dst = new Bitmap(w, h, format);
            if (format == PixelFormat.Format8bppIndexed)
            {
                var palette = dst.Palette;
                for (int i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                dst.Palette = palette;
            }
            var data = dst.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, format);
            try
            {
                var row = new byte[w * src.Channels()];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(src.Ptr(y), row, 0, row.Length);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                dst.UnlockBits(data);
            }
            return dst;
        }
    }
}
