// Stand-in for the SignaturePad.Forms package (not served): SignaturePadView, a pad a finger signs on,
// with its caption and a "Clear" label (a tap on it clears the pad). Headless there is no touch screen,
// so Draw(stroke) is the device stand-in's hook: it hands the pad one stroke, the points a finger went
// through, in the pad's own units. GetImageStreamAsync rasterises the strokes drawn into a PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty CaptionTextProperty = Create(nameof(CaptionText), typeof(string), null);
        public static readonly BindableProperty CaptionTextColorProperty = Create(nameof(CaptionTextColor), typeof(Color), Color.Gray);
        public static readonly BindableProperty ClearTextProperty = Create(nameof(ClearText), typeof(string), null);
        public static readonly BindableProperty ClearTextColorProperty = Create(nameof(ClearTextColor), typeof(Color), Color.Gray);
        public static readonly BindableProperty PromptTextProperty = Create(nameof(PromptText), typeof(string), null);
        public static readonly BindableProperty PromptTextColorProperty = Create(nameof(PromptTextColor), typeof(Color), Color.Gray);
        public static readonly BindableProperty SignatureLineColorProperty = Create(nameof(SignatureLineColor), typeof(Color), Color.Gray);
        public static readonly BindableProperty StrokeColorProperty = Create(nameof(StrokeColor), typeof(Color), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = Create(nameof(StrokeWidth), typeof(float), 2f);

        static BindableProperty Create(string name, Type type, object value) =>
            BindableProperty.Create(name, type, typeof(SignaturePadView), value);

        readonly List<Point[]> strokes = new List<Point[]>();

        public SignaturePadView()
        {
            var caption = new Label { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(CaptionText), source: this));
            caption.SetBinding(Label.TextColorProperty, new Binding(nameof(CaptionTextColor), source: this));
            var clear = new Label { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            clear.SetBinding(Label.TextProperty, new Binding(nameof(ClearText), source: this));
            clear.SetBinding(Label.TextColorProperty, new Binding(nameof(ClearTextColor), source: this));
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Clear();
            clear.GestureRecognizers.Add(tap);
            Children.Add(caption);
            Children.Add(clear);
        }

        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }
        public Color PromptTextColor { get => (Color)GetValue(PromptTextColorProperty); set => SetValue(PromptTextColorProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }

        public bool IsBlank => strokes.Count == 0;

        /// <summary>Device stand-in's hook: one finger stroke, the points it went through.</summary>
        public void Draw(IEnumerable<Point> stroke)
        {
            var points = stroke.ToArray();
            if (points.Length > 0)
                strokes.Add(points);
        }

        /// <summary>
        /// This only empties the stroke list; the library's pad also raises its Cleared event and
        /// runs its ClearedCommand on a clear, and this stub has neither.
        /// </summary>
        public void Clear() => strokes.Clear();

        /// <summary>
        /// A PNG of the strokes on a transparent ground, one pixel a unit; cropped to the strokes
        /// (plus half a stroke width) when shouldCrop, else the pad's whole area. Null for a blank pad.
        /// The size is never scaled here, so keepAspectRatio changes nothing. Writes PNG only.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            // A Jpeg request throws here, whereas the SignaturePad library can also encode the
            // signature as JPEG.
            if (format != SignatureImageFormat.Png)
                throw new NotSupportedException("This SignaturePad stand-in writes PNG only.");
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            double r = Math.Max(StrokeWidth, 1) / 2, x0 = 0, y0 = 0;
            var all = strokes.SelectMany(s => s).ToList();
            double x1 = all.Max(p => p.X) + r, y1 = all.Max(p => p.Y) + r;
            if (shouldCrop)
            {
                x0 = Math.Floor(all.Min(p => p.X) - r);
                y0 = Math.Floor(all.Min(p => p.Y) - r);
            }
            else if (Width > 0 && Height > 0)
            {
                x1 = Width;
                y1 = Height;
            }
            int w = Math.Max(1, (int)Math.Ceiling(x1 - x0)), h = Math.Max(1, (int)Math.Ceiling(y1 - y0));
            var rgba = new byte[w * h * 4];
            var c = StrokeColor == Color.Default ? Color.Black : StrokeColor;
            var ink = new[] { (byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255) };
            foreach (var stroke in strokes)
                for (int i = 0; i < stroke.Length; i++)
                    Line(rgba, w, h, ink, r, Offset(stroke[Math.Max(i - 1, 0)], x0, y0), Offset(stroke[i], x0, y0));
            return Task.FromResult<Stream>(new MemoryStream(Png.Encode(rgba, w, h)));
        }

        static Point Offset(Point p, double x0, double y0) => new Point(p.X - x0, p.Y - y0);

        // Fills every pixel whose centre lies within r of the segment a-b.
        static void Line(byte[] rgba, int w, int h, byte[] ink, double r, Point a, Point b)
        {
            int left = Math.Max(0, (int)(Math.Min(a.X, b.X) - r)), right = Math.Min(w - 1, (int)(Math.Max(a.X, b.X) + r));
            int top = Math.Max(0, (int)(Math.Min(a.Y, b.Y) - r)), bottom = Math.Min(h - 1, (int)(Math.Max(a.Y, b.Y) + r));
            double dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
            for (int y = top; y <= bottom; y++)
                for (int x = left; x <= right; x++)
                {
                    double px = x + .5 - a.X, py = y + .5 - a.Y;
                    double t = len2 == 0 ? 0 : Math.Clamp((px * dx + py * dy) / len2, 0, 1);
                    double ex = px - t * dx, ey = py - t * dy;
                    if (ex * ex + ey * ey <= r * r)
                        Array.Copy(ink, 0, rgba, (y * w + x) * 4, 4);
                }
        }
    }

    // A minimal PNG writer: 8-bit RGBA, no filtering, one zlib IDAT chunk.
    static class Png
    {
        static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static byte[] Encode(byte[] rgba, int w, int h)
        {
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++)
                {
                    z.WriteByte(0);
                    z.Write(rgba, y * w * 4, w * 4);
                }
            var header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var bytes = new byte[body.Length + 12];
            BigEndian(bytes, 0, (uint)body.Length);
            for (int i = 0; i < 4; i++)
                bytes[4 + i] = (byte)type[i];
            body.CopyTo(bytes, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < body.Length + 8; i++)
                crc = Table[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
            BigEndian(bytes, body.Length + 8, ~crc);
            s.Write(bytes);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }
    }
}
