// Stand-in for the phone's Microsoft.Phone.Info (device information); the files only import the namespace.
namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
    }
}
