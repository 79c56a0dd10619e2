using System.IO;
using cynovik.serialization;
using cynovik.serialization.serialization;
using Xunit;

namespace Tests.Data
{
    public class DatabaseTests
    {
        // A saved game style database: an unstructured root holding values, a structured object and an array.
        private static Database MakeDatabase()
        {
            Database db = new Database();
            Struct vector = db.CreateStruct("Vector");
            vector.AddField("x", new FieldType(PrimitiveType.PrimitiveTypeFloat));
            // flag is never set on the position, so the read-back test expects it to be false.
            vector.AddField("flag", new FieldType(PrimitiveType.PrimitiveTypeBoolean));
            vector.AddField("y", new FieldType(PrimitiveType.PrimitiveTypeFloat));

            Object root = db.GetRoot();
            root.Set("Name", "sydaro");
            root.Set<int>("Count", 7);
            root.Set<bool>("Done", true);
            Object position = db.CreateObject(vector);
            position.Set<float>("x", 1.5f);
            position.Set<float>("y", -2.0f);
            root.Set<Object>("Position", position);

            // The array starts empty and grows by one slot per event, so each Set goes to the slot
            // Resize just added.
            Array events = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), 0);
            for (int i = 0; i < 2; i++)
            {
                Object e = db.CreateObject();
                e.Set("EventID", "event" + i);
                e.Set<float>("Result", 10.0f * (i + 1));
                events.Resize(events.Size() + 1);
                events.Set<Object>(events.Size() - 1, e);
            }
            root.Set<Array>("Events", events);
            return db;
        }

        private static Database SaveAndLoad(Database db)
        {
            // Loading reads a new stream over a copy of the saved bytes, so it starts at position
            // 0 whatever the write stream's position.
            MemoryStream stream = new MemoryStream();
            Assert.True(db.Save(stream));
            return new Database(new MemoryStream(stream.ToArray()));
        }

        [Fact]
        public void WrittenDatabaseReadsBackWithSameFieldsAndDefaults()
        {
            Database loaded = SaveAndLoad(MakeDatabase());

            Assert.True(loaded.IsValid());
            Object root = loaded.GetRoot();
            Assert.Equal("sydaro", root.GetString("Name"));
            Assert.Equal(7, root.GetInt("Count"));
            Assert.True(root.Get("Done", false));
            Object position = root.GetObject("Position");
            Assert.Equal("Vector", position.GetStruct().GetName());
            Assert.Equal(1.5f, position.GetFloat("x"));
            Assert.Equal(-2.0f, position.GetFloat("y"));
            Assert.False(position.GetBoolean("flag"));
            Array events = root.GetArray("Events");
            Assert.Equal(2, events.Size());
            Assert.Equal("event1", events.GetObject(1).GetString("EventID"));
            // Result is stored as a float, 10 × (1 + 1) = 20 for the second event, and the test
            // reads it back with Get<int>.
            Assert.Equal(20, events.GetObject(1).Get<int>("Result"));

            // Fields that are not there give the default the reader asks for.
            Assert.Equal(100f, root.Get("PlayerHealth", 100f));
            Assert.Equal("", root.Get("Missing"));
            Assert.False(root.GetArray("Missing").IsValid());
            Assert.False(root.GetObject("Missing").IsValid());
        }

        [Fact]
        public void LoadedDatabaseChangedAndSavedAgainKeepsOldAndNewData()
        {
            Database loaded = SaveAndLoad(MakeDatabase());
            Object root = loaded.GetRoot();
            root.Set<int>("Count", 8);
            root.Set("Added", "new");
            root.Unset("Done");
            Array events = root.GetArray("Events");
            // Growing the loaded array from 2 to 3 keeps the two loaded events, which the last
            // assert checks.
            events.Resize(3);
            Object e = loaded.CreateObject();
            e.Set("EventID", "event2");
            events.Set<Object>(2, e);

            Object again = SaveAndLoad(loaded).GetRoot();
            Assert.Equal(8, again.GetInt("Count"));
            Assert.Equal("new", again.GetString("Added"));
            Assert.False(again.HasField("Done"));
            Assert.Equal(1.5f, again.GetObject("Position").GetFloat("x"));
            Assert.Equal("event2", again.GetArray("Events").GetObject(2).GetString("EventID"));
            Assert.Equal("event0", again.GetArray("Events").GetObject(0).GetString("EventID"));
        }

        [Fact]
        public void SettingAFieldToAnotherTypeReplacesIt()
        {
            Database db = new Database();
            Object root = db.GetRoot();
            root.Set<int>("Value", 3);
            // Setting the same name with another type replaces the field, so the count stays at 1.
            root.Set<float>("Value", 2.5f);
            Assert.Equal(2.5f, root.GetFloat("Value"));
            Assert.Equal(1, root.GetFieldCount());
        }

        [Fact]
        public void UnknownOrDamagedFilesAreRefused()
        {
            MemoryStream stream = new MemoryStream();
            MakeDatabase().Save(stream);
            byte[] bytes = stream.ToArray();

            byte[] unknown = (byte[])bytes.Clone();
            // A changed first byte means the file no longer starts as a saved database.
            unknown[0] = (byte)'X';
            Assert.False(new Database(new MemoryStream(unknown)).IsValid());

            // Cutting the last 6 bytes leaves the data incomplete.
            byte[] truncated = new byte[bytes.Length - 6];
            System.Array.Copy(bytes, truncated, truncated.Length);
            Assert.False(new Database(new MemoryStream(truncated)).IsValid());

            byte[] damaged = (byte[])bytes.Clone();
            // One byte near the end is changed while the length stays the same; the load must
            // still be refused.
            damaged[bytes.Length - 10] ^= 0x55;
            Assert.False(new Database(new MemoryStream(damaged)).IsValid());

            Assert.False(new Database(new MemoryStream(new byte[0])).IsValid());
            // A struct name the file does not define gives a handle that reports invalid, not an
            // exception.
            Assert.False(new Database(new MemoryStream(bytes)).GetStruct("Unknown").IsValid());
        }

        [Fact]
        public void LoadedSaveCopiedIntoAFreshDatabaseKeepsItsData()
        {
            // As the save game loads: the file's root is cloned into a new database.
            Database source = SaveAndLoad(MakeDatabase());
            Database copy = new Database();
            // The clone has to bring the struct definitions along, since the copy's Position must
            // still report "Vector".
            copy.GetRoot().Clone(source.GetRoot());

            Object root = SaveAndLoad(copy).GetRoot();
            Assert.Equal("sydaro", root.GetString("Name"));
            Assert.Equal(-2.0f, root.GetObject("Position").GetFloat("y"));
            Assert.Equal("Vector", root.GetObject("Position").GetStruct().GetName());
            Assert.Equal("event1", root.GetArray("Events").GetObject(1).GetString("EventID"));
        }
    }
}
