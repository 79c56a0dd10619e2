/*
 * Layout entity that fills the rectangle between its first two vertices with its colour. The
 * coordinates come from each vertex's screen position within the layout rectangle.
 */
using cynovik;

namespace cynovik.layout {
	class FillRect: AbstractColoredEntity {

        protected void DuplicateTo(FillRect target)
        {
            base.DuplicateTo(target);
        }

        public FillRect()
        {
        }

        public override void Draw(SpriteGraphics sg, TexturePack texturePack, float layoutX, float layoutY, float layoutWidth, float layoutHeight)
        {
            // 255 sets every pass bit, so a call without a pass always includes bit 0 and draws.
            Draw(sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, 255);
        }
        public override void Draw(SpriteGraphics sg, TexturePack texturePack, float layoutX, float layoutY, float layoutWidth, float layoutHeight, int renderPass)
        {
            // Only passes with bit 0 set draw; for example, pass 2 draws nothing.
            if ((renderPass & 1) != 0)
            {
                // Push and pop around SetColor restore the caller's appearance after the fill.
                sg.PushAppearance();
                sg.SetColor(GetColor());
                sg.FillRect(
                    GetVertex(0).GetScreenX(layoutX, layoutWidth),
                    GetVertex(0).GetScreenY(layoutY, layoutHeight),
                    GetVertex(1).GetScreenX(layoutX, layoutWidth),
                    GetVertex(1).GetScreenY(layoutY, layoutHeight)
                    );
                sg.PopAppearance();
            }
        }

        /// <summary>
        /// The copy takes its state from the base DuplicateTo, as FillRect adds no fields of its
        /// own.
        /// </summary>
        public override Entity Duplicate()
        {
            FillRect result = new FillRect();
            DuplicateTo(result);
            return result;
        }

        /// <summary>
        /// The fill has no time-based state, so there is nothing to update.
        /// </summary>
        public override void Update(float timeStepSec)
        {
        }
    }
}
