// Stand-in for Xamarin.Forms.Platform.Android.FontImageSourceHandler: the glyph's bitmap, sized as the
// font size (dp) in px of the device. Nothing is drawn on this device, so it holds the glyph, not pixels.
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class FontImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var size = (int)System.Math.Ceiling(((FontImageSource)imagesource).Size * context.Resources.DisplayMetrics.Density);
            var bitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
            bitmap.Glyph = ((FontImageSource)imagesource).Glyph;
            return Task.FromResult(bitmap);
        }
    }
}
