/*
 * Draws a named texture image at the position given by the entity's first vertex within a layout
 * box, with optional clipping and with rotation and scaling about a pivot. Width and height are
 * set by the caller and used for hit tests, bounding rectangles and the pivot, not read from the
 * image. Each draw looks the image up in the texture pack and wraps all appearance and transform
 * changes in matching push and pop calls.
 */
using System.Runtime.CompilerServices;
using microedition.m3g;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Rectangle = cynovik.layout.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Texture2D = microedition.m3g.Texture2D;
namespace cynovik.layout
{
      public class ImageRegion : AbstractImageEntity
      {
                  float m_Width;
        float m_Height;
        /// <summary>
        /// Size starts at zero until SetWidth and SetHeight are called, so until then ContainsPoint
        /// matches only the exact origin point.
        /// </summary>
        public ImageRegion(string textureImageName) : base(textureImageName)
        {
            m_Width = 0;
            m_Height = 0;
            ResetColor();
        }
        public override void Draw(SpriteGraphics sg, TexturePack texturePack,
                                  float layoutX, float layoutY,
                                  float layoutWidth, float layoutHeight)
        {
            // Passes 0xFF as the render-pass mask, with all low eight bits set.
            Draw(sg, texturePack,
                 layoutX,  layoutY,
                 layoutWidth,  layoutHeight,
                 0xFF);
        }
        public override void Draw(SpriteGraphics sg, TexturePack texturePack,
                                  float layoutX, float layoutY,
                                  float layoutWidth, float layoutHeight,
                                  int renderPass)
        {
            // Nothing is drawn unless the mask includes the color-buffer pass bit.
            if ((renderPass & RenderPass.RenderPassColorBuffer) == 0)
            {
                return;
            }
            float absoluteX = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float absoluteY = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            // If the pack has no image by this name, nothing is drawn and no state is pushed.
            TextureImage image = texturePack.GetImage(m_TextureImageName);
            if (image != null)
            {
                sg.PushAppearance();
                sg.SetColor(GetColor());
                sg.SetBlending(m_BlendMode);
                sg.Push();
                // An explicit clip region wins; otherwise the relative clip fractions are applied
                // to the image's crop bounds. Example: crop bounds from 0 to 100 in x with left
                // 0.25 and right 0.75 give a clip starting at absoluteX + 25 that is 50 wide.
                if (m_ClipRegion != null)
                {
                    sg.SetClip(m_ClipRegion);
                }
                else if (m_ClipRegionSet)
                {
                    float minX = image.GetCropBounds().MinX();
                    float minY = image.GetCropBounds().MinY();
                    float maxX = image.GetCropBounds().MaxX();
                    float maxY = image.GetCropBounds().MaxY();
                    float w = maxX  - minX;
                    float h = maxY - minY;
                    sg.SetClip(new FloatRectangle(
                                   absoluteX + minX + m_ClipXLeftRel * w, absoluteY + minY + m_ClipYTopRel * h,
                                   w * (m_ClipXRightRel-m_ClipXLeftRel), h * (m_ClipYBottomRel-m_ClipYTopRel)));
                }
                // Translating to the pivot, rotating and scaling, then translating back makes the
                // rotation and scale happen about the pivot rather than the origin. Example: width
                // 64 with m_RelPivotX 0.5 puts the pivot 32 units right of absoluteX.
                if (m_HasRotationOrScale)
                {
                    sg.Translate(absoluteX + m_RelPivotX * m_Width, absoluteY + m_RelPivotY * m_Height);
                    sg.Rotate(m_Rotation);
                    sg.Scale(m_ScaleX, m_ScaleY);
                    sg.Translate((-absoluteX) - m_RelPivotX * m_Width, (-absoluteY) - m_RelPivotY * m_Height);
                }
                sg.DrawImage(image, absoluteX, absoluteY);
            // State is undone in reverse order of setup: clip first, then transform, then
            // appearance.
            if (m_ClipRegionSet || m_ClipRegion != null)
            {
                sg.UnsetClip();
            }
                sg.Pop();
                sg.PopAppearance();
            }
        }
        /// <summary>
        /// Builds an empty instance through the private constructor and copies this region's state
        /// into it with DuplicateTo.
        /// </summary>
        public override Entity Duplicate()
        {
            ImageRegion v = new ImageRegion();
            DuplicateTo(v);
            return v;
        }
        /// <summary>
        /// Tests against the m_Width by m_Height box at the resolved origin; points on the edges
        /// count as inside.
        /// </summary>
        public override bool ContainsPoint(float   layoutX, float layoutY,
                                  float   layoutWidth, float layoutHeight,
                                  float   pointX, float pointY)
        {
            float absoluteX = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float absoluteY = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            return ((pointX >= absoluteX) && (pointX <= (absoluteX + m_Width)) && (pointY >= absoluteY) && (pointY <= (absoluteY + m_Height)));
        }
        public void SetWidth(float w)
        {
            m_Width = w;
        }
        public void SetHeight(float h)
        {
            m_Height = h;
        }
        /// <summary>
        /// Returns the same box that ContainsPoint tests.
        /// </summary>
        public override FloatRectangle GetRect(float x, float y, float w, float h)
        {
            float absoluteX = m_Vertices[0].GetScreenX(x, w);
            float absoluteY = m_Vertices[0].GetScreenY(y, h);
            return new FloatRectangle(absoluteX, absoluteY, m_Width, m_Height);
        }
        public override float GetHeight()
        {
            return m_Height;
        }
        public override float GetWidth()
        {
            return m_Width;
        }
        /// <summary>
        /// Copies base state first, then this class's size.
        /// </summary>
        protected void DuplicateTo(ImageRegion target)
        {
            base.DuplicateTo(target);
            target.m_Width = m_Width;
            target.m_Height = m_Height;
        }
        ImageRegion()
        {
        }
      }
}
