// Stand-in for Silverlight's System.Windows.Controls; the files only import the namespace.
namespace System.Windows.Controls
{
    public class Control
    {
    }
}
