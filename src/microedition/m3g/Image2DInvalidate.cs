namespace microedition.m3g
{
    public partial class Image2D
    {
        // A region was drawn into the image's render target; the device holds it already, nothing to upload.
        public void Invalidate( ref cynovik.layout.Rectangle region )
        {
        }
    }
}
