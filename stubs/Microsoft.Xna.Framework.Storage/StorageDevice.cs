// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which the phone build imports; the files only import the namespace.
namespace Microsoft.Xna.Framework.Storage
{
    public static class StorageDevice
    {
    }
}
