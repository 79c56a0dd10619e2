// Stand-in for XNA's Microsoft.Xna.Framework.Net (network sessions), which the phone build imports; no network here.
namespace Microsoft.Xna.Framework.Net
{
    public static class NetworkSession
    {
    }
}
