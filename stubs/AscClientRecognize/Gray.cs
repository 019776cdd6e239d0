// Stand-in for the local recognizer service AscClientRecognize.exe: a card image as grey levels,
// the fill of a box, the dark blob near a positioning feature, and the affine map from template
// to image fitted on the features found. Plain pixel counting, no recognition engine.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AscClientRecognize
{
    class Gray
    {
        public int W, H;
        byte[] p;

        public static Gray Load(string path)
        {
            using (var src = new Bitmap(path))
            using (var bmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawImage(src, 0, 0, src.Width, src.Height);
                }
                var img = new Gray { W = bmp.Width, H = bmp.Height, p = new byte[bmp.Width * bmp.Height] };
                BitmapData d = bmp.LockBits(new Rectangle(0, 0, img.W, img.H), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] raw = new byte[d.Stride * img.H];
                Marshal.Copy(d.Scan0, raw, 0, raw.Length);
                bmp.UnlockBits(d);
                for (int y = 0; y < img.H; y++)
                    for (int x = 0; x < img.W; x++)
                    {
                        int o = y * d.Stride + x * 4;
                        img.p[y * img.W + x] = (byte)((raw[o + 2] * 299 + raw[o + 1] * 587 + raw[o] * 114) / 1000);
                    }
                return img;
            }
        }

        bool Dark(int x, int y) { return p[y * W + x] < 128; }

        /// <summary>Share of dark pixels in the inner part of a box (a 10% margin keeps the printed outline out).</summary>
        public double Fill(RectangleF r)
        {
            int x0 = Math.Max(0, (int)(r.X + r.Width * 0.1f)), x1 = Math.Min(W, (int)(r.Right - r.Width * 0.1f));
            int y0 = Math.Max(0, (int)(r.Y + r.Height * 0.1f)), y1 = Math.Min(H, (int)(r.Bottom - r.Height * 0.1f));
            if (x1 <= x0 || y1 <= y0) return 0;
            int dark = 0;
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++)
                    if (Dark(x, y)) dark++;
            return (double)dark / ((x1 - x0) * (y1 - y0));
        }

        /// <summary>Share of dark pixels of the whole image, sampled.</summary>
        public double Ink()
        {
            int dark = 0, n = 0;
            for (int y = 0; y < H; y += 3)
                for (int x = 0; x < W; x += 3, n++)
                    if (Dark(x, y)) dark++;
            return n == 0 ? 0 : (double)dark / n;
        }

        /// <summary>
        /// The solid dark blob nearest to the expected place of a feature: searched in a window around
        /// it, of a size between 0.4 and 2.5 times the feature's, at least half dark. Null when none.
        /// </summary>
        public RectangleF? FindBlob(RectangleF e)
        {
            float m = Math.Max(e.Width, e.Height) * 1.5f + 20;
            int x0 = Math.Max(0, (int)(e.X - m)), x1 = Math.Min(W, (int)(e.Right + m));
            int y0 = Math.Max(0, (int)(e.Y - m)), y1 = Math.Min(H, (int)(e.Bottom + m));
            if (x1 <= x0 || y1 <= y0) return null;
            int ww = x1 - x0;
            var seen = new bool[ww * (y1 - y0)];
            var stack = new Stack<int>();
            double area = e.Width * e.Height, bestD = double.MaxValue;
            RectangleF? best = null;
            for (int sy = y0; sy < y1; sy++)
                for (int sx = x0; sx < x1; sx++)
                {
                    if (seen[(sy - y0) * ww + sx - x0] || !Dark(sx, sy)) continue;
                    int count = 0, minX = sx, maxX = sx, minY = sy, maxY = sy;
                    seen[(sy - y0) * ww + sx - x0] = true;
                    stack.Push(sy * W + sx);
                    while (stack.Count > 0)
                    {
                        int q = stack.Pop(), x = q % W, y = q / W;
                        count++;
                        minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                        for (int k = 0; k < 4; k++)
                        {
                            int nx = x + (k == 0 ? 1 : k == 1 ? -1 : 0), ny = y + (k == 2 ? 1 : k == 3 ? -1 : 0);
                            if (nx < x0 || nx >= x1 || ny < y0 || ny >= y1 || seen[(ny - y0) * ww + nx - x0] || !Dark(nx, ny)) continue;
                            seen[(ny - y0) * ww + nx - x0] = true;
                            stack.Push(ny * W + nx);
                        }
                    }
                    double bw = maxX - minX + 1, bh = maxY - minY + 1;
                    if (bw * bh < 0.4 * area || bw * bh > 2.5 * area || count < 0.5 * bw * bh) continue;
                    double d = Math.Abs(minX + bw / 2 - e.X - e.Width / 2) + Math.Abs(minY + bh / 2 - e.Y - e.Height / 2);
                    if (d < bestD) { bestD = d; best = new RectangleF(minX, minY, (float)bw, (float)bh); }
                }
            return best;
        }
    }

    /// <summary>x' = A x + B y + C, y' = D x + E y + F: template coordinates to image pixels.</summary>
    class Affine
    {
        public double A = 1, B, C, D, E = 1, F;

        public PointF Map(float x, float y) { return new PointF((float)(A * x + B * y + C), (float)(D * x + E * y + F)); }

        public RectangleF Map(RectangleF r)
        {
            PointF c = Map(r.X + r.Width / 2, r.Y + r.Height / 2);
            float w = r.Width * (float)Math.Sqrt(A * A + D * D), h = r.Height * (float)Math.Sqrt(B * B + E * E);
            return new RectangleF(c.X - w / 2, c.Y - h / 2, w, h);
        }

        /// <summary>
        /// Least squares over the found features (3 or more, not in a line); with fewer, the base
        /// scale moved by the mean offset; with none, the base itself.
        /// </summary>
        public static Affine Fit(List<PointF> src, List<PointF> dst, Affine b)
        {
            int n = src.Count;
            if (n == 0) return b;
            if (n >= 3)
            {
                double[,] m = new double[3, 3];
                double[] vx = new double[3], vy = new double[3];
                for (int i = 0; i < n; i++)
                {
                    double[] r = { src[i].X, src[i].Y, 1 };
                    for (int j = 0; j < 3; j++)
                    {
                        for (int k = 0; k < 3; k++) m[j, k] += r[j] * r[k];
                        vx[j] += r[j] * dst[i].X;
                        vy[j] += r[j] * dst[i].Y;
                    }
                }
                double det = Det(m, null, -1);
                if (Math.Abs(det) > 1e-6 * Math.Max(1, m[0, 0] * m[1, 1]))
                    return new Affine
                    {
                        A = Det(m, vx, 0) / det, B = Det(m, vx, 1) / det, C = Det(m, vx, 2) / det,
                        D = Det(m, vy, 0) / det, E = Det(m, vy, 1) / det, F = Det(m, vy, 2) / det,
                    };
            }
            var t = new Affine { A = b.A, E = b.E };
            for (int i = 0; i < n; i++)
            {
                t.C += (dst[i].X - b.A * src[i].X) / n;
                t.F += (dst[i].Y - b.E * src[i].Y) / n;
            }
            return t;
        }

        /// <summary>Determinant of m with column col replaced by v (Cramer's rule); col -1 for m itself.</summary>
        static double Det(double[,] m, double[] v, int col)
        {
            Func<int, int, double> a = (i, j) => j == col ? v[i] : m[i, j];
            return a(0, 0) * (a(1, 1) * a(2, 2) - a(1, 2) * a(2, 1))
                 - a(0, 1) * (a(1, 0) * a(2, 2) - a(1, 2) * a(2, 0))
                 + a(0, 2) * (a(1, 0) * a(2, 1) - a(1, 1) * a(2, 0));
        }
    }
}
