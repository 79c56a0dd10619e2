/*
 * Loads a grid of per-cell corner heights from serialized data and answers height queries by
 * interpolating between a cell's four corners. The constructor sizes the grid and fills it, get
 * reads it, and Destructor releases it, after which get can no longer be used.
 */
using general.math;
using general.partitioning;
using cynovik.serialization;
using Vectormath.Aos;

namespace sydaro.track
{
    public class HeightMapResource
    {
        private UniformGridPartition<HeightMapCornerHeights> m_Grid;

        public HeightMapResource(Object object_, BoundStructLayout gridSquareBinding)
        {
            // Width, Height and the three offset floats are read from named fields of the
            // serialized object and fix the grid's size and origin before any cell is added.
            int width = object_.GetInt("Width");
            int height = object_.GetInt("Height");
            Vector3 offset = new Vector3(object_.GetFloat("GridOffsetX"), object_.GetFloat("GridOffsetY"),
                object_.GetFloat("GridOffsetZ"));
            m_Grid = new UniformGridPartition<HeightMapCornerHeights>(width, height, offset);

            Array gridSquares = object_.GetArray("GridSquares");
            int numElements = gridSquares.Size();
            // One grid-square instance is the deserialization target for every array element; each
            // pass overwrites its fields before its indices and corner heights go to the grid.
            HeightMapGridSquare gridSquare = new HeightMapGridSquare();
            for (int i = 0; i < numElements; ++i)
            {
                gridSquareBinding.Deserialize(gridSquares.GetObject(i), ref gridSquare);
                m_Grid.Add(gridSquare.xIndex, gridSquare.zIndex, gridSquare.cornerHeights);
            }
        }

        /// <summary>
        /// Releases the grid and clears the field, so a second call finds null and does nothing.
        /// </summary>
        public void Destructor()
        {
            if (m_Grid != null)
            {
                m_Grid.Destructor();
            }
            m_Grid = null;
        }

        /// <summary>
        /// Returns true and writes the interpolated height when the grid finds a cell for the
        /// position; otherwise returns false and leaves height as it was.
        /// </summary>
        public bool get(Vector3 position, ref float height)
        {
            float tx = 0.0f;
            float tz = 0.0f;
            HeightMapCornerHeights cornerHeights = new HeightMapCornerHeights();
            if (m_Grid.get(position, ref cornerHeights, ref tx, ref tz))
            {
                float height1 = MathUtilities.Lerp(tz, cornerHeights.corner1, cornerHeights.corner2);
                float height2 = MathUtilities.Lerp(tz, cornerHeights.corner4, cornerHeights.corner3);
                height = MathUtilities.Lerp(tx, height1, height2);
                return true;
            }
            return false;
        }
    }
}
