using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace DorraNor.Services
{
    /// <summary>
    /// Turns a photo file upright and shrinks it to the size the options ask for, in place; each
    /// platform implements it and registers it with the DependencyService.
    /// </summary>
    public interface IImageResizerService
    {
        Task FixOrientationAndResizeAsync(string filePath, StoreCameraMediaOptions options);

        Task FixOrientationAndResizeAsync(string filePath, PickMediaOptions options);
    }
}
