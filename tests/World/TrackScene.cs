using System;
using System.IO;
using cynovik.serialization;
using cynovik.serialization.serialization;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;
using Path = System.IO.Path;

namespace Tests.GameWorld
{
    // A track scene as the level tools write it: one straight flat piece along +Z with its spline, the main
    // path over it, the start line at 0 and check lines as root actors at the distances given.
    public class TrackScene
    {
        public const float Length = 300.0f;

        private Database m_Db = new Database();

        public static string Write(string name, params float[] checkLineDistances)
        {
            TrackScene s = new TrackScene();
            Object[] roots = new Object[checkLineDistances.Length + 1];
            roots[0] = s.Actor("Track", new[] { s.Component("TrackComponent", "LinePosition", s.Ref("/track/startline")) },
                s.Actor("Piece", new[] { s.Component("TrackPieceComponent") }),
                s.Actor("Spline", new[] { s.Spline() }),
                s.Actor("Path", new[] { s.Component("PathComponent", "PathNodesArray", s.List(s.Ref("/track/node")),
                    "StartDistance", 0.0f, "EndDistance", Length, "StartMainPathDistance", 0.0f, "EndMainPathDistance", Length,
                    "StartParent", s.Ref(""), "EndParent", s.Ref(""), "LightNodes", s.List()) }),
                s.Actor("Node", new[] { s.Component("PathNodeComponent", "ParentPath", s.Ref("/track/path"),
                    "ParentSpline", s.Ref("/track/spline"), "ParentTrackPiece", s.Ref("/track/piece"),
                    "NextPathNodeInPath", s.Ref(""), "PreviousPathNodeInPath", s.Ref(""),
                    "OtherNextPathNodes", s.List(), "OtherPreviousPathNodes", s.List()) }),
                s.Actor("StartLine", new[] { s.Position(0.0f) }));
            for (int i = 0; i < checkLineDistances.Length; i++)
            {
                roots[i + 1] = s.Actor("Check" + (i + 1), new[] { s.Position(checkLineDistances[i]),
                    s.Component("CheckLineComponent", "SpeedRequirement", 0.0f) });
            }

            Struct assetType = s.m_Db.CreateStruct("Asset");
            assetType.AddField("data", new FieldType(PrimitiveType.PrimitiveTypeReference));
            Object data = s.m_Db.CreateObject();
            data.Set<Array>("actors", s.List(roots));
            Object asset = s.m_Db.CreateObject(assetType);
            asset.Set<Object>("data", data);
            s.m_Db.GetRoot().Set<Object>("asset", asset);

            string path = Path.Combine(AppContext.BaseDirectory, "published", "tracks", name + ".scene.sb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream file = File.Create(path))
            {
                Assert.True(s.m_Db.Save(file));
            }
            return "/published/tracks/" + name + ".scene.sb";
        }

        // Three nodes 150 m apart straight up +Z, 10 m of track either side
        private Object Spline()
        {
            Object[] nodes = new Object[3];
            Object[] widths = new Object[3];
            for (int i = 0; i < 3; i++)
            {
                nodes[i] = Fields(m_Db.CreateObject(), "Position", Vec(0.0f, 0.0f, 150.0f * i), "Tangent", Vec(0.0f, 0.0f, 1.0f),
                    "StartDistance", 150.0f * i, "EndDistance", 150.0f * (i + 1), "CornerRadius", 0.0f);
                widths[i] = Fields(m_Db.CreateObject(), "MinimumTrackWidth", -10.0f, "MaximumTrackWidth", 10.0f,
                    "MinimumRoadWidth", -8.0f, "MaximumRoadWidth", 8.0f);
            }
            return Component("TrackSplineComponent", "NodesStructs", List(nodes), "TrackWidths", List(widths),
                "Length", Length, "StartDistance", 0.0f, "ForwardTrafficLanes", List(), "ReverseTrafficLanes", List());
        }

        private Object Position(float distance)
        {
            return Component("TrackFixedPositionComponent", "Offset", 0.0f, "Distance", distance, "PathComponent", Ref("/track/path"));
        }

        private Object Actor(string name, Object[] components, params Object[] children)
        {
            Object actor = m_Db.CreateObject();
            actor.Set("name", name);
            actor.Set<Array>("components", List(components));
            actor.Set<Array>("children", List(children));
            return actor;
        }

        // A component: an object of the struct named as its type, with the fields given as name, value pairs
        private Object Component(string type, params object[] fields)
        {
            Struct structure = m_Db.CreateStruct(type);
            for (int i = 0; i < fields.Length; i += 2)
            {
                structure.AddField((string)fields[i], new FieldType(Primitive(fields[i + 1])));
            }
            return Fields(m_Db.CreateObject(structure), fields);
        }

        private static Object Fields(Object o, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                string name = (string)fields[i];
                object value = fields[i + 1];
                if (value is float) o.Set<float>(name, (float)value);
                else if (value is Array) o.Set<Array>(name, (Array)value);
                else o.Set<Object>(name, (Object)value);
            }
            return o;
        }

        private static PrimitiveType Primitive(object value)
        {
            return value is float ? PrimitiveType.PrimitiveTypeFloat : PrimitiveType.PrimitiveTypeReference;
        }

        private Object Ref(string path)
        {
            Object reference = m_Db.CreateObject();
            reference.Set("path", path);
            return reference;
        }

        private Object Vec(float x, float y, float z)
        {
            return Fields(m_Db.CreateObject(), "X", x, "Y", y, "Z", z);
        }

        private Array List(params Object[] items)
        {
            Array array = m_Db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                array.Set<Object>(i, items[i]);
            }
            return array;
        }
    }
}
