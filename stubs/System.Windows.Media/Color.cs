// Stand-in for Silverlight's System.Windows.Media.Color, named by the files' `using Color = System.Windows.Media.Color;`.
namespace System.Windows.Media
{
    public struct Color
    {
    }
}
