using Vectormath.Aos;

namespace cynovik
{
	// A region that clips the quads SpriteGraphics draws: it hands the part of a quad inside it back to
	// SpriteGraphics.FillClippedQuad.
	public interface IClipRegion
	{
		/// <summary>
		/// Called once per quad. sg is the SpriteGraphics that takes back the part kept.
		/// </summary>
		void Clip(Vector4[] vertices, float[] texCoords0, float[] texCoords1, SpriteGraphics sg);
	}
}
