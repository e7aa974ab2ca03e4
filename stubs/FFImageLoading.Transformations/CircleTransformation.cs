// Stand-in for FFImageLoading.Transformations (CircleTransformation): marks an image as drawn in a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
