// Stand-in for FFImageLoading.Forms: CachedImage is a plain Xamarin.Forms Image carrying the placeholders and cache settings the pages set.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public int CacheDuration { get; set; }
        public FFImageLoading.Cache.CacheType? CacheType { get; set; }
        public bool DownsampleToViewSize { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    /// <summary>
    /// Empty here, unlike FFImageLoading, which defines Memory, Disk, All and None.
    /// </summary>
    public enum CacheType { }
}
