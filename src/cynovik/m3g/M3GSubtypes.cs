namespace cynovik.m3g
{
    // Object types of an .m3g file (JSR-184 numbering; Submesh is this engine's own).
    public enum Object3DSubtype
    {
        /// <summary>
        /// Values follow the type numbers in the file and are read as such, so renumbering breaks
        /// loading. 18 is not used here.
        /// </summary>
        M3G_OBJECT3D = 0,
        M3G_ANIMATIONCONTROLLER = 1,
        M3G_ANIMATIONTRACK = 2,
        M3G_APPEARANCE = 3,
        M3G_BACKGROUND = 4,
        M3G_CAMERA = 5,
        M3G_COMPOSITINGMODE = 6,
        M3G_FOG = 7,
        M3G_POLYGONMODE = 8,
        M3G_GROUP = 9,
        M3G_IMAGE2D = 10,
        M3G_TRIANGLESTRIPARRAY = 11,
        M3G_LIGHT = 12,
        M3G_MATERIAL = 13,
        M3G_MESH = 14,
        M3G_MORPHINGMESH = 15,
        M3G_SKINNEDMESH = 16,
        M3G_TEXTURE2D = 17,
        M3G_KEYFRAMESEQUENCE = 19,
        M3G_VERTEXARRAY = 20,
        M3G_VERTEXBUFFER = 21,
        M3G_WORLD = 22,
        M3G_SUBMESH = 23
    }

    // Component format of a vertex array: the byte and short values are their sizes in bytes.
    public enum VertexArraySubtype
    {
        M3G_BYTE = 1,
        M3G_SHORT = 2,
        /// <summary>
        /// From here the values are format codes, not sizes.
        /// </summary>
        M3G_FIXED = 3,
        M3G_FLOAT = 4,
        M3G_HALF = 5
    }

    // Encoding of an index buffer: an implicit first index (32, 8 or 16 bits) or explicit indices.
    public enum IndexBufferSubtype
    {
        M3G_BYTE = 0,
        M3G_UBYTE = 1,
        M3G_USHORT = 2,
        /// <summary>
        /// Values from 128 up hold explicit indices. Those below give an implicit first index.
        /// </summary>
        M3G_INT = 128,
        M3G_UBYTE_ARRAY = 129,
        M3G_SHORT_ARRAY = 130
    }

    public enum CameraProjectionSubtype
    {
        M3G_MATRIX = 48,
        M3G_PARALLEL = 49,
        M3G_PERSPECTIVE = 50
    }
}
