/*
 * Draws an image stretched between two vertices, whose screen positions are resolved against the
 * layout rectangle passed in. Draw looks the image up by name in the texture pack and draws it
 * inside a pushed appearance and transform, optionally rotated and scaled about a relative pivot.
 * ContainsPoint orders the two corners, so hit testing works whichever corner comes first.
 * GetWidth and GetHeight return signed differences instead.
 */
namespace cynovik.layout {
  class StretchingImageRegion : AbstractImageEntity {
    public StretchingImageRegion(string imageName) : base(imageName) {}
    /// <summary>
    /// Private, so within this class only Duplicate calls it; Duplicate then copies state through
    /// DuplicateTo.
    /// </summary>
    private StretchingImageRegion() { // for cloning
    }

    public override Entity Duplicate() {
      StretchingImageRegion clone = new StretchingImageRegion();
      DuplicateTo(clone);

      return clone;
    }

    public override void Draw(SpriteGraphics sg, TexturePack texturePack,
                              float layoutX, float layoutY,
                              float layoutWidth, float layoutHeight) {
      this.Draw(sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, RenderPass.EVERYTHING);
    }

    public override void Draw(SpriteGraphics sg, TexturePack texturePack,
                              float layoutX, float layoutY,
                              float layoutWidth, float layoutHeight, int renderPass) {
      // Draws nothing unless the IMAGES bit is set in the pass mask.
      if ((renderPass & RenderPass.IMAGES) == 0) return;

      float x0 = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
      float y0 = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
      float x1 = m_Vertices[1].GetScreenX(layoutX, layoutWidth);
      float y1 = m_Vertices[1].GetScreenY(layoutY, layoutHeight);

      TextureImage img = texturePack.GetImage(m_TextureImageName);
      if (img != null) {
        // This ordered box only places the pivot; the image itself is drawn between the raw
        // corners x0,y0 and x1,y1.
        float x = System.Math.Min(x0, x1);
        float y = System.Math.Min(y0, y1);
        float width = System.Math.Abs(x0 - x1);
        float height =System.Math.Abs(y0 - y1);

        // Pushes are undone in reverse order below, so blending, colour and transform do not carry
        // over to later draws.
        sg.PushAppearance();
        sg.SetBlending(m_BlendMode);
        sg.SetColor(GetColor());
        sg.Push();

        if (m_HasRotationOrScale) {
          // Moves to the pivot, rotates and scales, then moves back; for example, pivot 0.5,0.5 on
          // a box at (10,20) of size 100x40 turns the image about (60,40).
          sg.Translate(x + m_RelPivotX * width, y + m_RelPivotY * height);
          sg.Rotate(m_Rotation);
          sg.Scale(m_ScaleX, m_ScaleY);
          sg.Translate(-x - m_RelPivotX * width, -y - m_RelPivotY * height);
        }

        sg.DrawImage(img, x0, y0, x1, y1);
        sg.Pop();
        sg.PopAppearance();
      }
    }

    public override bool ContainsPoint(float layoutX, float layoutY,
                                       float layoutWidth, float layoutHeight,
                                       float pointX, float pointY) {
      float x0 = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
      float y0 = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
      float w = m_Vertices[1].GetScreenX(layoutX, layoutWidth) - x0;
      float h = m_Vertices[1].GetScreenY(layoutY, layoutHeight) - y0;
      // Example: corner x values 50 then 20 give w = -30; x0 becomes 20 and w becomes 30, so the
      // tested span is 20..50.
      if (w < 0) {
          x0 += w;
          w = -w;
      }
      if (h < 0) {
          y0 += h;
          h = -h;
      }
      bool containsPoint = pointX >= x0 && pointX <= x0 + w
                           && pointY >= y0 && pointY <= y0 + h;

      return containsPoint;
    }

    public override float GetHeight(float layoutY, float layoutHeight) {
      float y0 = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
      float y1 = m_Vertices[1].GetScreenY(layoutY, layoutHeight);
      // Signed: negative when vertex 1 lies above vertex 0, unlike the ordered box in
      // ContainsPoint.
      return y1 - y0;
    }

    public override float GetWidth(float layoutX, float layoutWidth) {
      float x0 = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
      float x1 = m_Vertices[1].GetScreenX(layoutX, layoutWidth);
      return x1 - x0;
    }

    // protected
    protected void DuplicateTo(StretchingImageRegion target) {
      base.DuplicateTo(target);
    }
  }
}
