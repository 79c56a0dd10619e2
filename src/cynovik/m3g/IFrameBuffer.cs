namespace cynovik.m3g
{
    // What the renderer draws into: the screen's colour buffer or a texture.
    public interface IFrameBuffer
    {
        int GetWidth();
        int GetHeight();
        int GetViewportWidth();
        int GetViewportHeight();
        void SetColorBuffer(IRenderBuffer renderBuffer);
        IRenderBuffer GetColorBuffer();
        void SetColorTexture2D(microedition.m3g.Texture2D texture);
        microedition.m3g.Texture2D GetColorTexture2D();
        bool IsValid();
        void Resolve(IFrameBuffer target);
    }
}
