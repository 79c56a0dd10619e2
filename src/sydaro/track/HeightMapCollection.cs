using System;
using System.Collections.Generic;
using System.Text;
using cynovik.serialization;

namespace sydaro.track
{
    ///<summary>
    /// Contains a collection of HeightMapResources that have been loaded from the
    /// binary height map data structure.
    ///</summary>
    public class HeightMapCollection
    {
        ///<summary>
        /// Loads a HeightMap file and creates a collection
        ///</summary>
        public static HeightMapCollection Load(string path)
        {
            HeightMapCollection collection = new HeightMapCollection();

            //First load the binary database at the path
            Database database = new Database(path);

            //check if it loaded
            if (! database.IsValid())
            {
                // Callers must check for null: an unreadable database yields no collection rather
                // than an empty one.
                return null;
            }

            //Create the StructLayout that describes the corner heights
            StructLayout cornerHeightsStruct = new StructLayout();
            // Four 4-byte floats at offsets 0, 4, 8 and 12, so this struct spans 16 bytes.
            cornerHeightsStruct.AddFieldFloat("CornerHeight1", 0);
            cornerHeightsStruct.AddFieldFloat("CornerHeight2", 4);
            cornerHeightsStruct.AddFieldFloat("CornerHeight3", 8);
            cornerHeightsStruct.AddFieldFloat("CornerHeight4", 12);

            //create the StructLayout that describes HeightMapGridSquare
            StructLayout heightMapGridStruct = new StructLayout();
            heightMapGridStruct.AddFieldInt("XIndex", 0);
            heightMapGridStruct.AddFieldInt("ZIndex", 4);
            // Placed after the two 4-byte ints, so a grid square spans 8 + 16 = 24 bytes. These
            // offsets must match the file's HeightMapGridSquare layout.
            heightMapGridStruct.AddInlineStructField("CornerHeights", 8, cornerHeightsStruct);

            //create the BoundStructLayout that is the index lookup that describes the struct within the binary file
            BoundStructLayout heightMapGridBoundStruct = new BoundStructLayout(heightMapGridStruct, database.GetStruct("HeightMapGridSquare"));

            //get the HeightMapResourceDatabase object within the Database root object
            cynovik.serialization.Object heightMapResourceDatabase = database.GetRoot().GetObject("HeightMapResourceDatabase");

            //get the array of HeightMapResourceEntries
            cynovik.serialization.Array heightMapResourceEntries = heightMapResourceDatabase.GetArray("HeightMapResourceEntries");

            //iterate through the array loading each HeightMapResource and add it to the collection
            for (int i = 0; i < heightMapResourceEntries.Size(); ++i)
            {
                //get the HeightMapResourceEntry object
                cynovik.serialization.Object heightMapResourceEntry = heightMapResourceEntries.GetObject(i);

                //get the track piece name
                string trackPieceName = heightMapResourceEntry.GetString("TrackPieceName");

                //get the HeightMapResource object
                cynovik.serialization.Object heightMapResourceObject = heightMapResourceEntry.GetObject("HeightMapResource");

                //load the heightmap resource
                HeightMapResource heightMapResource = new HeightMapResource(heightMapResourceObject, heightMapGridBoundStruct);

                //add it to the collection
                collection.m_Resources.Add(trackPieceName, heightMapResource);
            }

            return collection;
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an unknown key, so check with Contains first.
        /// The setter adds or replaces.
        /// </summary>
        public HeightMapResource this[string key]
        {
            get
            {
                return m_Resources[key];
            }
            set
            {
                m_Resources[key] = value;
            }
        }

        public bool Contains(string key)
        {
            return m_Resources.ContainsKey(key);
        }

        private Dictionary<string, HeightMapResource> m_Resources = new Dictionary<string, HeightMapResource>();
    }
}
