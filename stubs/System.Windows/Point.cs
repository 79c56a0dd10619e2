// Stand-in for Silverlight's System.Windows.Point, named by the files' `using Point = System.Windows.Point;`.
namespace System.Windows
{
    public struct Point
    {
    }
}
