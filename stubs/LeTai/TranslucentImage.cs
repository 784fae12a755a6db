// Stand-in for the LeTai Translucent Image asset: a UI image that would blur what is behind it; here
// a plain Image.
namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImage : UnityEngine.UI.Image
    {
    }
}
