namespace cynovik.m3g
{
    /// <summary>
    /// Storage an IFrameBuffer can use as its colour buffer through SetColorBuffer.
    /// </summary>
    public interface IRenderBuffer
    {
        int GetWidth();
        int GetHeight();
        int GetViewportWidth();
        int GetViewportHeight();
    }
}
