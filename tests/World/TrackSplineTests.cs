using cynovik.serialization;
using cynovik.serialization.serialization;
using sydaro.track;
using Vectormath.Aos;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;

namespace Tests.GameWorld
{
    public class TrackSplineTests
    {
        /// <summary>
        /// Vectors are stored as plain objects with float X, Y and Z fields, the form used for
        /// Position and Tangent below.
        /// </summary>
        private static Object MakeVector(Database db, float x, float y, float z)
        {
            Object v = db.CreateObject();
            v.Set<float>("X", x);
            v.Set<float>("Y", y);
            v.Set<float>("Z", z);
            return v;
        }

        // A straight 100 m spline up +Z: nodes at z = 0, 50, 100, unit tangents, track 10 m either side.
        private static TrackSplineComponent MakeStraightSpline()
        {
            Database db = new Database();
            Object data = db.GetRoot();
            Array nodes = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), 0);
            Array widths = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), 0);
            for (int i = 0; i < 3; i++)
            {
                Object node = db.CreateObject();
                node.Set<Object>("Position", MakeVector(db, 0.0f, 0.0f, 50.0f * i));
                node.Set<Object>("Tangent", MakeVector(db, 0.0f, 0.0f, 1.0f));
                node.Set<float>("StartDistance", 50.0f * i);
                node.Set<float>("EndDistance", 50.0f * (i + 1));
                // Grow the array by one slot, then fill it at Size() - 1. Nodes and widths are
                // appended in the same pass, so width i belongs to node i.
                nodes.Resize(nodes.Size() + 1);
                nodes.Set<Object>(nodes.Size() - 1, node);

                Object width = db.CreateObject();
                width.Set<float>("MinimumTrackWidth", -10.0f);
                width.Set<float>("MaximumTrackWidth", 10.0f);
                width.Set<float>("MinimumRoadWidth", -8.0f);
                width.Set<float>("MaximumRoadWidth", 8.0f);
                widths.Resize(widths.Size() + 1);
                widths.Set<Object>(widths.Size() - 1, width);
            }
            data.Set<Array>("NodesStructs", nodes);
            data.Set<Array>("TrackWidths", widths);
            // Length is 100 m, the position of the last node, so 120 m in the width test lies past
            // the end.
            data.Set<float>("Length", 100.0f);
            data.Set<float>("StartDistance", 0.0f);

            TrackSplineComponent spline = new TrackSplineComponent();
            spline.LoadData(null, data);
            return spline;
        }

        [Fact]
        public void PositionOnTheSplineMapsToItsDistanceAndBack()
        {
            TrackSplineComponent spline = MakeStraightSpline();

            // 3 m to the right of the line, 30 m along: the offset is negative on that side
            TrackSplineCoordinate coordinate = spline.calculateSplineCoordinate(new Vector3(3.0f, 0.0f, 30.0f));
            // The precision argument compares after rounding to that many decimal places: one for
            // the distance, two for the offset and the mapped-back position.
            Assert.Equal(30.0f, coordinate.GetDistance(), 1);
            Assert.Equal(-3.0f, coordinate.GetLateralOffset(), 2);

            // Passing the same signed offset back must land on the original point, so the sign
            // convention holds in both directions.
            Vector3 back = spline.CalculateSplineInfo(new TrackSplineCoordinate(30.0f, -3.0f)).GetPosition();
            Assert.Equal(3.0f, back.mX, 2);
            Assert.Equal(30.0f, back.mZ, 2);
        }

        [Fact]
        public void WidthsBetweenNodesAndPastTheEnds()
        {
            TrackSplineComponent spline = MakeStraightSpline();
            float min = 0.0f, max = 0.0f;

            // 75 m lies between the nodes at 50 m and 100 m. Every node has the same ±10 m track
            // width, so either node or any blend of them gives ±10.
            Assert.True(spline.getTrackWidth(75.0f, ref min, ref max));
            Assert.Equal(-10.0f, min);
            Assert.Equal(10.0f, max);

            // Past the end: the last node's widths, and false
            Assert.False(spline.getRoadWidth(120.0f, ref min, ref max));
            Assert.Equal(8.0f, max);
        }
    }
}
