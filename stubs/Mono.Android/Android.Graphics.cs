// Stand-in for Android.Graphics and Android.Graphics.Drawables of Mono.Android: sizes only; the device
// draws nothing, a bitmap keeps the glyph it shows as text.
namespace Android.Graphics
{
    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public int Width() => Right - Left;
    }

    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>The icon font glyph drawn into it, if any (the device has no pixels).</summary>
        public string? Glyph { get; set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public sealed class Config : Java.Lang.Object
        {
            Config()
            {
            }

            public static Config Argb8888 { get; } = new Config();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int intrinsicWidth, int intrinsicHeight)
        {
            IntrinsicWidth = intrinsicWidth;
            IntrinsicHeight = intrinsicHeight;
        }

        public int IntrinsicWidth { get; }
        public int IntrinsicHeight { get; }

        public Rect Bounds { get; set; } = new Rect(0, 0, 0, 0);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) : base(bitmap.Width, bitmap.Height)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
