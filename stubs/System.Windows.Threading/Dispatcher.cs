// Stand-in for Silverlight's System.Windows.Threading; the files only import the namespace.
namespace System.Windows.Threading
{
    public class Dispatcher
    {
    }
}
