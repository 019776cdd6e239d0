/*
 * Converts scanned images to black and white with OpenCV's Otsu threshold, from a file path or a
 * Bitmap. Also checks an image for pixels that are not pure black or white, and upscales an image
 * file to 1-bit. The singleton's ThresholdImageFile reuses two instance Mats across calls, so it
 * is synchronized, while the static methods allocate their own Mats on each call.
 */
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace FENVIVIA.Common.Util {
    public class OpencvThresholdUtil {
        /// <summary>
        /// Working buffers shared by every ThresholdImageFile call on the instance, which is why
        /// that method is synchronized.
        /// </summary>
        private Mat _grayMat = new Mat();
        private Mat _thresholdMat = new Mat();

        private int dpi = 300;
        private static OpencvThresholdUtil _instance;
        public static OpencvThresholdUtil Instance {
            get {
                if (_instance == null) {
                    _instance = new OpencvThresholdUtil();
                }
                return _instance;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public System.Drawing.Image ThresholdImageFile(string imgFile) {
            using (Mat src = Cv2.ImRead(imgFile, ImreadModes.Color)) {
                if (src.Channels() > 1) {
                    Cv2.CvtColor(src, _grayMat, ColorConversionCodes.BGR2GRAY);
                    // Otsu picks the cut-off from the gray histogram, so the 0 passed here is
                    // ignored; pixels above the cut-off become 255 and the rest become 0.
                    Cv2.Threshold(_grayMat, _thresholdMat, 0, 255, ThresholdTypes.Otsu);
                    src.Release();
                    var img = _thresholdMat.ToBitmap();
                    // This changes only the bitmap's DPI metadata; the pixel dimensions stay as
                    // read.
                    img.SetResolution(dpi, dpi);
                    return img;
                }
                Cv2.Threshold(_grayMat, _thresholdMat, 0, 255, ThresholdTypes.Otsu);
                src.Release();
                var checkimg = _thresholdMat.ToBitmap();
                checkimg.SetResolution(dpi, dpi);
                return checkimg;
            }
        }

        public static Bitmap ThresholdFromFile(string imgFile) {
            using (Mat src = Cv2.ImRead(imgFile, ImreadModes.Color)) {
                if (src.Channels() > 1) {
                    var grayMat = new Mat();
                    var threshold = new Mat();
                    Cv2.CvtColor(src, grayMat, ColorConversionCodes.BGR2GRAY);
                    Cv2.Threshold(grayMat, threshold, 0, 255, ThresholdTypes.Otsu);
                    var bmp = threshold.ToBitmap();
                    src.Release();
                    grayMat.Release();
                    threshold.Release();
                    return bmp;
                }
                var imge = src.ToBitmap();
                src.Release();
                return imge;
            }
        }

        /// <summary>
        /// Returns the caller's own Bitmap unchanged when it has a single channel, otherwise a new
        /// thresholded Bitmap.
        /// </summary>
        public static Bitmap ThresholdFromBitmap(Bitmap img) {
            var image = img.ToMat();
            if (image.Channels() > 1) {
                var grayMat = new Mat();
                var threshold = new Mat();
                Cv2.CvtColor(image, grayMat, ColorConversionCodes.BGR2GRAY);
                Cv2.Threshold(grayMat, threshold, 0, 255, ThresholdTypes.Otsu);
                return threshold.ToBitmap();
            }
            return img;
        }

        /// <summary>
        /// Samples only the top-left quarter, so an image 800 wide and 600 tall scans 150 rows by
        /// 200 columns. Returns true at the first byte that is neither 0 nor 255, meaning the image
        /// is not pure black and white.
        /// </summary>
        public static bool CheckIsGray(string tempFile) {
            using (var cardMat = Cv2.ImRead(tempFile, ImreadModes.Color)) {
                var rows = cardMat.Rows / 4;
                var cols = cardMat.Cols / 4;
                for (int i = 0; i < rows; i++) {
                    for (int j = 0; j < cols; j++) {
                        byte num = cardMat.At<byte>(i, j);

                        if (num != byte.Parse(255.ToString()) && num != byte.Parse(0.ToString())) {
                            Console.WriteLine((int)num);
                            Console.WriteLine((int)byte.Parse(255.ToString()));
                            Console.WriteLine(num != byte.Parse(255.ToString()) && num != byte.Parse(0.ToString()));
                            cardMat.Dispose();
                            return true;
                        }
                    }
                }
                cardMat.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Upscales the image file by 1.5, so 1000×600 becomes 1500×900, then reduces it to 1-bit
        /// indexed at 300 DPI and overwrites the same file.
        /// </summary>
        public static void ResizeImg(string cardPath) {
            Image imgPhoto = Image.FromFile(cardPath);
            Bitmap bp = new Bitmap(imgPhoto, (int)(imgPhoto.Width * 1.5), (int)(imgPhoto.Height * 1.5));

            Bitmap bpnew = bp.Clone(new Rectangle(0, 0, bp.Width, bp.Height), PixelFormat.Format1bppIndexed);

            // Image.FromFile keeps the file locked until it is disposed, so the source must be
            // released before Save writes back to cardPath.
            imgPhoto.Dispose();
            bp.Dispose();

            bpnew.SetResolution(300f, 300f);
            bpnew.Save(cardPath);
            bpnew.Dispose();
        }
    }
}
