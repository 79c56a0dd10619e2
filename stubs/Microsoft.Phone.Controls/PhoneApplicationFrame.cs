// Stand-in for the phone's Microsoft.Phone.Controls (the Silverlight page frame); the files only import the namespace.
namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame
    {
    }
}
