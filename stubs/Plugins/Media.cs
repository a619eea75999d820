// Stand-in for Plugin.Media: reports the device's camera and photo gallery as present.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();
    }

    class Media : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
    }
}

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Lacks the plugin's TakePhotoAsync and PickPhotoAsync.
    /// </summary>
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
    }
}
