// Stand-in for FFImageLoading.Work (ITransformation): what CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
