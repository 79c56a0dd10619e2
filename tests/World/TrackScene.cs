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
    // Scene and prefab files as the level tools write them: actors holding components, each component an object
    // of the struct named as its type.
    public class TrackScene
    {
        /// <summary>
        /// The spline, the path and the ground in DrivingTests all span this length. The spline
        /// nodes sit at 0, 150 and 300.
        /// </summary>
        public const float Length = 300.0f;

        /// <summary>
        /// Each file gets its own TrackScene, so no two files share a database or its objects.
        /// </summary>
        private Database m_Db = new Database();

        // One straight flat piece along +Z with its spline, the main path over it, the start line at 0 and
        // check lines as root actors at the distances given.
        public static string Write(string name, params float[] checkLineDistances)
        {
            TrackScene s = new TrackScene();
            // Slot 0 holds the track actor; each check line takes the slot after it.
            Object[] roots = new Object[checkLineDistances.Length + 1];
            // The reference paths follow the names of actors in this tree, so renaming an actor
            // means changing every path that points at it.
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
                // Check lines are numbered in the order given, not by distance: Write(name, 200,
                // 100) puts Check1 at 200.
                roots[i + 1] = s.Actor("Check" + (i + 1), new[] { s.Position(checkLineDistances[i]),
                    s.Component("CheckLineComponent", "SpeedRequirement", 0.0f) });
            }

            // Only the asset has a declared struct, with data as a reference field. The data
            // object itself is untyped.
            Struct assetType = s.m_Db.CreateStruct("Asset");
            assetType.AddField("data", new FieldType(PrimitiveType.PrimitiveTypeReference));
            Object data = s.m_Db.CreateObject();
            data.Set<Array>("actors", s.List(roots));
            Object asset = s.m_Db.CreateObject(assetType);
            asset.Set<Object>("data", data);
            // Returns the path in the form the loaders here are given, for example
            // "/published/tracks/flat.scene.sb".
            return s.Save(asset, "tracks/" + name + ".scene.sb");
        }

        // A 1200 kg car facing +Z: a box body, four wheels of 0.35 m on 0.4 m springs, rear wheel drive, and an
        // engine of three forward gears up to 50 m/s.
        public static string WriteCar(string name)
        {
            TrackScene s = new TrackScene();
            Object root = s.Actor("Root", new[] {
                s.Transform(0.0f, 0.0f, 0.0f, 180.0f),
                s.Component("RigidBodyComponent", "Mass", 1200.0f, "CollisionGroup", 2),
                s.Component("BoxColliderComponent", "HalfExtents", s.Vec("X", 0.9f, 0.5f, 2.2f)),
                s.Component("RaycastCarComponent", "GlobalGripFactor", 1.0f, "DriftModeMaxTurningTorque", 4400.0f,
                    "ChassisRollDamping", 0.6f, "DownForceCoefficient", 0.15f, "ChassisRestHeight", 0.0f),
                s.Component("EngineComponent", "MinRPM", 1000.0f, "MaxRPM", 7000.0f, "ClutchTimeIn", 0.1f, "ClutchTimeOut", 0.2f,
                    "Gears", s.List(s.Gear(10.0f, -5.0f), s.Gear(15.0f, 8.0f), s.Gear(30.0f, 6.0f), s.Gear(50.0f, 4.0f)), "MaxSpeed", 50.0f),
                s.Component("VehicleInputStateComponent"),
                s.Component("TrackPositionComponent") },
                s.Axle("FrontAxle", true, -1.3f), s.Axle("RearAxle", false, 1.3f));

            Object asset = s.m_Db.CreateObject();
            // The single child entry is named "root", which is the name DeserializePrefab is asked
            // for.
            asset.Set<Array>("children", s.List(Fields(s.m_Db.CreateObject(), "name", "root", "data", root, "children", s.List())));
            return s.Save(asset, "cars/" + name + ".prefabs.sb");
        }

        // A road race on the track, by day
        public static string WriteEvent(string name, string trackPath)
        {
            TrackScene s = new TrackScene();
            Object root = s.Actor("Root", new[] { s.Component("RaceDescriptionComponent", "TrackFilename", trackPath,
                "EnvironmentVariantFilename", "/published/environments/coast_day.prefabs.sb", "RaceName", name,
                "RaceTypeFilename", "/published/races/roadrace.prefabs.sb", "RaceTime", 120.0f) });
            Object asset = s.m_Db.CreateObject();
            asset.Set<Array>("children", s.List(Fields(s.m_Db.CreateObject(), "name", "root", "data", root, "children", s.List())));
            return s.Save(asset, "event/" + name + ".prefabs.sb");
        }

        private Object Axle(string name, bool front, float z)
        {
            // The front axle steers and the rear axle is driven, which gives the rear wheel drive.
            // The friction curve is given as X, Y points.
            return Actor(name, new[] { Transform(0.0f, 0.0f, 0.0f, 0.0f), Component("RaycastAxleComponent", "FrontAxle", front,
                    "Driven", !front, "Steerable", front, "GripFactor", 1.0f, "Dampening", 4.5f, "Stiffness", 55.0f,
                    "FrictionCurve", List(Vec("X", 0.0f, 0.0f), Vec("X", 2.0f, 90.0f), Vec("X", 10.0f, 60.0f), Vec("X", 360.0f, 100.0f))) },
                Actor(name + "Left", new[] { Transform(-0.8f, 0.0f, z, 0.0f), Wheel() }),
                Actor(name + "Right", new[] { Transform(0.8f, 0.0f, z, 0.0f), Wheel() }));
        }

        private Object Wheel()
        {
            return Component("RaycastWheelComponent", "Radius", 0.35f, "RestLength", 0.4f);
        }

        private Object Gear(float maximumSpeed, float acceleration)
        {
            return Fields(m_Db.CreateObject(), "MaximumSpeed", maximumSpeed, "Acceleration", acceleration);
        }

        private Object Transform(float x, float y, float z, float yaw)
        {
            return Component("TransformComponent", "LocalTranslation", Vec("x", x, y, z),
                "LocalRotation", Fields(m_Db.CreateObject(), "yaw", yaw, "pitch", 0.0f, "roll", 0.0f), "LocalScale", Vec("x", 1.0f, 1.0f, 1.0f));
        }

        // Three nodes 150 m apart straight up +Z, 10 m of track either side
        private Object Spline()
        {
            Object[] nodes = new Object[3];
            Object[] widths = new Object[3];
            for (int i = 0; i < 3; i++)
            {
                // Node i sits at z = 150·i and covers distances 150·i to 150·(i + 1). The widths
                // are ±10 m of track and ±8 m of road either side of the line.
                nodes[i] = Fields(m_Db.CreateObject(), "Position", Vec("X", 0.0f, 0.0f, 150.0f * i), "Tangent", Vec("X", 0.0f, 0.0f, 1.0f),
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

        private Object Component(string type, params object[] fields)
        {
            // Each component gets a new struct named by its type. Every field is typed from its
            // value: float, int, string and bool map to their primitives, and anything else
            // becomes a reference. A double or long literal would be declared as a reference, so
            // floats need the f suffix.
            Struct structure = m_Db.CreateStruct(type);
            // Fields come in name/value pairs. An odd count makes fields[i + 1] throw
            // IndexOutOfRangeException.
            for (int i = 0; i < fields.Length; i += 2)
            {
                object value = fields[i + 1];
                structure.AddField((string)fields[i], new FieldType(value is float ? PrimitiveType.PrimitiveTypeFloat
                    : value is int ? PrimitiveType.PrimitiveTypeInt32 : value is string ? PrimitiveType.PrimitiveTypeString
                    : value is bool ? PrimitiveType.PrimitiveTypeBoolean : PrimitiveType.PrimitiveTypeReference));
            }
            return Fields(m_Db.CreateObject(structure), fields);
        }

        private static Object Fields(Object o, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                string name = (string)fields[i];
                object value = fields[i + 1];
                // Array is tested before Object. A value of any other type reaches the Object cast
                // and throws InvalidCastException.
                if (value is float) o.Set<float>(name, (float)value);
                else if (value is int) o.Set<int>(name, (int)value);
                else if (value is bool) o.Set<bool>(name, (bool)value);
                else if (value is string) o.Set(name, (string)value);
                else if (value is Array) o.Set<Array>(name, (Array)value);
                else o.Set<Object>(name, (Object)value);
            }
            return o;
        }

        private Object Ref(string path)
        {
            return Fields(m_Db.CreateObject(), "path", path);
        }

        // A vector with its axes named from the first: "X" for X, Y, Z; "x" for x, y, z
        private Object Vec(string x, params float[] values)
        {
            Object v = m_Db.CreateObject();
            for (int i = 0; i < values.Length; i++)
            {
                // Axis names come from the first letter's code plus i: 'X' gives X, Y, Z and 'x'
                // gives x, y, z. Two values name only the first two axes.
                v.Set<float>(((char)(x[0] + i)).ToString(), values[i]);
            }
            return v;
        }

        private Array List(params Object[] items)
        {
            // Every list element is declared as a reference, including gears, nodes and curve
            // points.
            Array array = m_Db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                array.Set<Object>(i, items[i]);
            }
            return array;
        }

        private string Save(Object asset, string name)
        {
            // The asset sits under "asset" in the database root. A failed save fails the test
            // there.
            m_Db.GetRoot().Set<Object>("asset", asset);
            string path = Path.Combine(AppContext.BaseDirectory, "published", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create truncates an existing file, so writing the same name again replaces it.
            using (Stream file = File.Create(path))
            {
                Assert.True(m_Db.Save(file));
            }
            return "/published/" + name;
        }
    }
}
