using System;
using System.IO;
using System.IO.IsolatedStorage;
using cynovik;
using cynovik.app;
using cynovik.serialization;
using cynovik.serialization.serialization;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;
using Path = System.IO.Path;

namespace Tests.Rules
{
    // A small game as the level tools write it: a game prefab naming a cop and a racer career, each career
    // naming its rank and tier prefabs, each tier naming its event prefabs. The application loads it at start.
    public class CareerGame
    {
        public Application app;

        public CareerGame()
        {
            // The game prefab names its careers by bare id, and Career writes each under
            // "careers/", so these two values must match the ids passed to Career below.
            Prefab("game/game", "GameDescriptionComponent",
                F("CopCareerPrefabFilename", "cop_career"), F("RacerCareerPrefabFilename", "racer_career"));
            Career("cop_career", true, new[] { "cop_rank1", "cop_rank2" }, new[] { "cop_tier1" });
            Career("racer_career", false, new[] { "racer_rank1" }, new[] { "racer_tier1" });
            Prefab("ranks/cop_rank1", "RankDescriptionComponent", F("RankTitle", "Patrol"), F("CareerPointsRequired", 0));
            Prefab("ranks/cop_rank2", "RankDescriptionComponent", F("RankTitle", "Sergeant"), F("CareerPointsRequired", 30000));
            Prefab("ranks/racer_rank1", "RankDescriptionComponent", F("RankTitle", "Rookie"), F("CareerPointsRequired", 0));
            Tier("cop_tier1", "cop_e1", "cop_e2", "cop_e3");
            Tier("racer_tier1", "racer_e1");
            // cop_e1 is open from the start. cop_e2 needs one event won in the tier. cop_e3 needs
            // that and also cop_rank2, which takes 30000 career points.
            Event("cop_e1", 0, "");
            Event("cop_e2", 1, "");
            Event("cop_e3", 1, "cop_rank2");
            Event("racer_e1", 0, "");

            // The test process's isolated store keeps the saves of earlier runs, made from other game data.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Saves are deleted before the Application is built, so the progression it loads
                // at start comes only from the prefabs written above.
                foreach (string save in store.GetFileNames("sydaro_save*.sb"))
                {
                    store.DeleteFile(save);
                }
            }
            // All prefabs are on disk before the mount and before the Application is created and
            // initialised, so it finds every file when it loads at start.
            VFS.GetVFS().Mount(new WP7_FileSystem(), "", "/");
            app = new Application();
            app.FinishConstructor();
            app.Init();
        }

        /// <summary>
        /// The runtime type of the value picks the field's primitive type (see Primitive) and the
        /// setter used in Prefab.
        /// </summary>
        private static Tuple<string, object> F(string name, object value)
        {
            return Tuple.Create(name, value);
        }

        private static void Career(string id, bool cop, string[] ranks, string[] tiers)
        {
            Prefab("careers/" + id, "CareerDescriptionComponent", F("IsCopCareer", cop),
                F("RankPrefabFilenames", ranks), F("TierPrefabFilenames", tiers), F("CarPrefabFilenames", new string[0]));
        }

        private static void Tier(string id, params string[] events)
        {
            Prefab("tiers/" + id, "TierDescriptionComponent", F("TierName", id), F("EventsRequiredToUnlock", 0),
                F("RatingRequiredToUnlock", 2), F("EventPrefabFilenames", events));
        }

        // Gold, silver and bronze pay 20000, 10000 and 5000 the first time.
        private static void Event(string id, int eventsRequired, string rankRequired)
        {
            Prefab("event/" + id, "RaceDescriptionComponent", F("RaceName", id), F("RaceTypeFilename", "timeattack"),
                F("TrackFilename", "coast"), F("EnvironmentVariantFilename", "coast_day"), F("GoldReward", 20000),
                F("SilverReward", 10000), F("BronzeReward", 5000), F("EventsRequiredToUnlock", eventsRequired),
                F("RankRequiredToUnlock", rankRequired), F("RaceTime", 90.0f));
        }

        /// <summary>
        /// Writes a prefab with one component: root &gt; asset &gt; children[actor "root"] &gt;
        /// data &gt; components[component]. Each call uses its own Database and file.
        /// </summary>
        private static void Prefab(string name, string componentType, params Tuple<string, object>[] fields)
        {
            Database db = new Database();
            Struct type = db.CreateStruct(componentType);
            foreach (Tuple<string, object> field in fields)
            {
                // Every field is declared on the struct before any object is created from it.
                type.AddField(field.Item1, new FieldType(Primitive(field.Item2)));
            }
            Object component = db.CreateObject(type);
            foreach (Tuple<string, object> field in fields)
            {
                object value = field.Item2;
                if (value is string) component.Set(field.Item1, (string)value);
                else if (value is int) component.Set<int>(field.Item1, (int)value);
                else if (value is float) component.Set<float>(field.Item1, (float)value);
                else if (value is bool) component.Set<bool>(field.Item1, (bool)value);
                else component.Set<Array>(field.Item1, Filenames(db, (string[])value));
            }

            Object data = db.CreateObject();
            data.Set("name", "root");
            data.Set<Array>("components", List(db, component));
            Object actor = db.CreateObject();
            actor.Set("name", "root");
            actor.Set<Object>("data", data);
            actor.Set<Array>("children", List(db));
            Object asset = db.CreateObject();
            asset.Set<Array>("children", List(db, actor));
            db.GetRoot().Set<Object>("asset", asset);

            // For example, "ranks/cop_rank1" is written to
            // <base>/published/ranks/cop_rank1.prefabs.sb.
            string path = Path.Combine(AppContext.BaseDirectory, "published", name + ".prefabs.sb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream file = File.Create(path))
            {
                Assert.True(db.Save(file));
            }
        }

        private static PrimitiveType Primitive(object value)
        {
            if (value is string) return PrimitiveType.PrimitiveTypeString;
            if (value is int) return PrimitiveType.PrimitiveTypeInt32;
            if (value is float) return PrimitiveType.PrimitiveTypeFloat;
            if (value is bool) return PrimitiveType.PrimitiveTypeBoolean;
            // A string[] falls through to here and is stored as an array of references to filename
            // objects.
            return PrimitiveType.PrimitiveTypeReference;
        }

        private static Array List(Database db, params Object[] items)
        {
            Array array = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                array.Set<Object>(i, items[i]);
            }
            return array;
        }

        /// <summary>
        /// Wraps each name in an object with one "Filename" field. An empty array, like the
        /// careers' cars, gives an empty list.
        /// </summary>
        private static Array Filenames(Database db, string[] names)
        {
            Object[] items = new Object[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                items[i] = db.CreateObject();
                items[i].Set("Filename", names[i]);
            }
            return List(db, items);
        }
    }

    /// <summary>
    /// The CareerGame fixture is built once and shared by every test class in the "Application"
    /// collection, and xUnit runs that collection's tests one at a time.
    /// </summary>
    [CollectionDefinition("Application")]
    public class ApplicationCollection : ICollectionFixture<CareerGame>
    {
    }
}
