// Stand-in for Silverlight's System.Windows.Resources; the files only import the namespace.
namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}
