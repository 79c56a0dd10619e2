/*
 * Reads an M3G binary scene stream into 3D objects. Load checks a 12-byte file identifier to
 * choose version 1 or 2. It then calls LoadSection until the stream ends or a section does not
 * begin with a zero byte; each section calls LoadObject, which dispatches on a type byte to a
 * per-type reader and appends one FileObject to m_Objects. Objects name earlier objects by their
 * index in m_Objects, and resolving such a reference clears the target's root flag, so the
 * returned list keeps only loaded objects that nothing referenced. m_Objects, m_ExternPath and
 * m_Version are replaced at the start of each Load(Stream, string).
 */
using System.IO;
using System.Collections.Generic;

namespace cynovik.m3g {

  public class Loader {
            /// <summary>
            /// Set only by Load(string) and passed with currentObject to Image2D.Commit for
            /// streamed pixel data; Load(Stream, string) leaves any earlier value in place.
            /// </summary>
            private string currentPath;
            /// <summary>
            /// Count of objects read across all sections of the current file; reset by Load(string)
            /// and incremented once per object by LoadSection.
            /// </summary>
            private int currentObject;
    public Loader(ObjectCache cache) {
      m_Cache = cache;
      // External texture references are followed unless this flag is cleared; LoadImage2D checks
      // it.
      m_FollowingExternals = true;
    }

    /// <summary>
    /// Returns an empty list when the VFS gives no stream or an unreadable one. Otherwise the
    /// parent directory of path becomes the base for relative external texture names.
    /// </summary>
    public List< microedition.m3g.Object3D > Load(string path) {
              using (Stream stream = VFS.GetVFS().OpenInputStream(path))
              if (stream != null && stream.CanRead) {
                  currentPath = path;
                  currentObject = 0;

                  var objects = Load(stream, Path.Parent(path));
                  // Root objects without a name take the file path as their name, so every
                  // returned object is identifiable by source.
                  foreach (var object_ in objects)
                      if (object_.GetName() == null || object_.GetName().Length == 0)
                          object_.SetName(path);
                  return objects;
              } else
                  return new List<microedition.m3g.Object3D>();
    }

    /// <summary>
    /// The first two identifiers both select version 1; the third selects version 2.
    /// </summary>
    private static byte []M3G_FILE_IDENTIFIER     = {0xAB, 0x4A, 0x53, 0x52, 0x31, 0x38, 0x34, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A};
    private static byte []IM_M3G_FILE_IDENTIFIER   = {0xAB, 0x49, 0x4D, 0x2D, 0x4D, 0x33, 0x47, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A};
    private static byte []IM_M3G_2_FILE_IDENTIFIER = {0xAB, 0x49, 0x4D, 0x32, 0x4D, 0x33, 0x47, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A};

      /// <summary>
      /// Checks only the first length bytes; both arrays must hold at least that many.
      /// </summary>
      private bool Compare(byte []array1, byte []array2, int length)
      {
          for (int i = 0; i < length; i++)
              if (array1[i] != array2[i])
                  return false;
          return true;
      }

    public List< microedition.m3g.Object3D > Load(Stream stream, string externPath) {
        BinaryReader in_ = new BinaryReader(stream);

        m_ExternPath = externPath;
        m_Objects = new List<FileObject>();

        int fileIdentifierLength = M3G_FILE_IDENTIFIER.Length;
        byte []identBuff = new byte[fileIdentifierLength];
        // The identifier is read straight from the stream, ahead of the BinaryReader that reads
        // everything after it.
        stream.Read(identBuff, 0, fileIdentifierLength);

        m_Version = M3GVersionIdentifier.M3GVersionUnsupported;

        if (Compare(identBuff, M3G_FILE_IDENTIFIER, fileIdentifierLength)
            || Compare(identBuff, IM_M3G_FILE_IDENTIFIER, fileIdentifierLength))
            m_Version = M3GVersionIdentifier.M3GVersion1;
        else if (Compare(identBuff, IM_M3G_2_FILE_IDENTIFIER, fileIdentifierLength))
            m_Version = M3GVersionIdentifier.M3GVersion2;
        
        // An unrecognised identifier yields an empty list, and no sections are read.
        if(m_Version == M3GVersionIdentifier.M3GVersionUnsupported)
            return new System.Collections.Generic.List<microedition.m3g.Object3D>();

        m_Objects.Capacity = 30;
        // Slot 0 is a placeholder with a null object that is never root, so the first loaded
        // object has index 1 and a reference of 0 resolves to null.
        FileObject newObj = new FileObject();
        newObj.root = false;
        m_Objects.Add(newObj);
        do {} while (LoadSection(in_));

        List<microedition.m3g.Object3D> objects = new List<microedition.m3g.Object3D>();
        // Keeps file order, and skips slots whose type produced no object.
        foreach (FileObject fileObject in m_Objects)
            if (fileObject.root && fileObject.object_ != null)
                objects.Add(fileObject.object_);

        return objects;
    }

    /// <summary>
    /// root is set when a non-null object is loaded and cleared when another object references it
    /// without retainRoot.
    /// </summary>
    public class FileObject {
          public bool root;
          public microedition.m3g.Object3D object_;
    }

      private enum M3GVersionIdentifier
      {
          M3GVersionUnsupported = 0x00,
          M3GVersion1 = 0x01,
          M3GVersion2 = 0x02
      }    

      private microedition.m3g.Object3D LoadReference(BinaryReader in_) {
          return LoadReference(in_, false);
        }

      /// <summary>
      /// The reference is an Int32 index into m_Objects, so it can only name a slot already added;
      /// an index outside the list makes the List indexer throw ArgumentOutOfRangeException. Null
      /// targets keep their flag, which is already false.
      /// </summary>
      private microedition.m3g.Object3D LoadReference(BinaryReader in_, bool retainRoot)
      {
        int objectId = in_.ReadInt32();
        microedition.m3g.Object3D object_ = m_Objects[objectId].object_;
          if (!retainRoot && object_ != null)
            m_Objects[objectId].root = false;
       
            return object_;
      }

      private T LoadReference<T>(BinaryReader in_) where T : microedition.m3g.Object3D
      {
          // The cast uses as, so a reference to an object of another type yields null but still
          // clears the target's root flag.
          return LoadReference(in_, false) as T;
      }

      private T LoadReference<T>(BinaryReader in_, bool retainRoot) where T : microedition.m3g.Object3D
      {
          return LoadReference(in_, retainRoot) as T;
      }

      /// <summary>
      /// Static scratch buffer for object names in LoadObject3D, shared by every Loader; a name
      /// must fit in its 256 bytes.
      /// </summary>
      private static byte []paramName = new byte[256];
    
    /// <summary>
    /// Reads the part common to every object: user id, animation track references, then indexed
    /// parameters. Index 0 is the object name, and any other index is stored as raw user data that
    /// later readers look up, such as 600 and 601 in LoadAppearance and 900 in LoadImage2D.
    /// </summary>
    private void LoadObject3D(microedition.m3g.Object3D object_, BinaryReader in_)
    {
        int userId = in_.ReadInt32();
        object_.SetUserID(userId);
        int animationTrackCount = in_.ReadInt32();
        for (int i = 0; i < animationTrackCount; ++i) {
            microedition.m3g.AnimationTrack animationTrack = LoadReference<microedition.m3g.AnimationTrack>(in_);
            object_.AddAnimationTrack(animationTrack);
        }
        int parameterCount = in_.ReadInt32();
        if (parameterCount > 0) 
        {
            for (int i = 0; i < parameterCount; i++) 
            {
                int index = in_.ReadInt32();
                int parameterSize = in_.ReadInt32();

                if (index == 0) {
                    in_.Read(paramName, 0, parameterSize);
                    // Passing true as the second argument makes invalid UTF-8 in a name throw
                    // instead of being replaced.
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
                    string str = encoding.GetString(paramName, 0, parameterSize);
                    object_.SetName(str);
                }
                else 
                {
                    MemoryBuffer param = new MemoryBuffer();
                    byte []data = in_.ReadBytes(parameterSize);
                    param.SetVector(data);

                    object_.SetUserData(index, param);
                }
            }
        }
    }

    /// <summary>
    /// After the common part come two optional blocks, each behind a flag byte: ten floats for
    /// translation, scale, and angle with axis, then a 16-float matrix.
    /// </summary>
    private void LoadTransformable(microedition.m3g.Transformable object_, BinaryReader in_)
    {
        LoadObject3D(object_, in_);
      {
          sbyte has_component = in_.ReadSByte();
          if (has_component != 0) {
              float tx = in_.ReadSingle();
              float ty = in_.ReadSingle();
              float tz = in_.ReadSingle();
              object_.SetTranslation(tx, ty, tz);

              float sx = in_.ReadSingle();
              float sy = in_.ReadSingle();
              float sz = in_.ReadSingle();
              object_.SetScale(sx, sy, sz);

              float ang = in_.ReadSingle();
              float ax = in_.ReadSingle();
              float ay = in_.ReadSingle();
              float az = in_.ReadSingle();
              object_.SetOrientation(ang, ax, ay, az);
          }
          sbyte has_transform = in_.ReadSByte();
          if (has_transform != 0) {
              float []matrix = new float[16];
              for (int i = 0; i < 16; ++i) {
                  matrix[i] = in_.ReadSingle();
              }
              microedition.m3g.Transform transform = new microedition.m3g.Transform();
              transform.Set(matrix);
              object_.SetTransform(ref transform);
          }
      }
    }

    private void LoadAnimationGroup(microedition.m3g.Node node, BinaryReader in_)
    {
        // Node animations are read and assigned only if the file is not version 1.
        // This is because animations are not defined for the Node base class
        // of version 1 files.
        if(m_Version != M3GVersionIdentifier.M3GVersion2)
            return;

        // Each target is a property id followed by two references; the second is cast with as, so
        // a non-sequence object gives null.
        short targetCount = in_.ReadInt16();
        node.ReserveAnimationTargets(targetCount);
        
        for(int ii = 0; ii < targetCount; ++ii) 
        {
            int   propertyId = in_.ReadInt32();
            microedition.m3g.Object3D target           = LoadReference(in_);
            microedition.m3g.Object3D keyframeSequence = LoadReference(in_);
            
            node.AddAnimationTarget(target, propertyId, keyframeSequence as microedition.m3g.KeyframeSequence);
        }

        Dictionary<Symbol, microedition.m3g.Animation> animationMap = new Dictionary<Symbol, microedition.m3g.Animation>();

        // The map is attached to the node before it is filled.
        node.SetAnimationMap(animationMap);

        short animationMapSize = in_.ReadInt16();
        for(short ii = 0; ii < animationMapSize; ++ii) 
        {
            microedition.m3g.Animation animation = new microedition.m3g.Animation();
            short symbolLength = in_.ReadInt16();

            // The buffer is one byte longer than the name to hold a zero terminator; for example,
            // length 4 gives 5 bytes, with symbol[4] = 0.
            byte []symbol = new byte[symbolLength + 1];
            in_.BaseStream.Read(symbol, 0, symbolLength);
            symbol[symbolLength] = 0;

            Symbol name       = new Symbol(symbol);
            int    startTime  = in_.ReadInt32();
            int    duration   = in_.ReadInt32();
            sbyte  repeatMode = in_.ReadSByte();

                        animation.SetStartTime(startTime);
                        animation.SetDuration(duration);
                        animation.SetRepeatMode(repeatMode);
                        
                        // Dictionary.Add throws ArgumentException if an equal Symbol key is
                        // already present.
                        animationMap.Add(name, animation);
        }
    }

      /// <summary>
      /// Static scratch array reused by every LoadTriangleStripArray call and shared by all Loader
      /// instances.
      /// </summary>
      private static microedition.m3g.TriangleStripArray s_TriangleStripArray = new microedition.m3g.TriangleStripArray();

    /// <summary>
    /// Reads all node fields first, plus the optional animation group when has_alignment is
    /// non-zero, then applies them.
    /// </summary>
    private void LoadNode(microedition.m3g.Node object_, BinaryReader in_)
      {
          LoadTransformable(object_, in_);
          
          sbyte rendering_enable = in_.ReadSByte();
          sbyte picking_enable = in_.ReadSByte();
          byte alpha = in_.ReadByte();
          int scope = in_.ReadInt32();
          byte has_alignment = in_.ReadByte();

          if (has_alignment != 0) {
              LoadAnimationGroup(object_, in_);
          }

          object_.SetRenderingEnable(rendering_enable == 0 ? false : true);
          object_.SetPickingEnable(picking_enable == 0 ? false : true);
          // Scales the alpha byte from 0..255 to 0..1; for example, 128 gives about 0.502.
          object_.SetAlphaFactor(alpha / 255.0f);
          object_.SetScope(scope);
      }

    private void LoadGroup(microedition.m3g.Group object_, BinaryReader in_ )
    {
        LoadNode(object_, in_);

        // Each child is a reference, so it loses its root flag and only the enclosing group stays
        // in the result.
        int childCount = in_.ReadInt32();
        for (int i = 0; i < childCount; ++i) 
        {
            microedition.m3g.Node child = LoadReference<microedition.m3g.Node>(in_);
            object_.AddChild(child);
        }
    }

    /// <summary>
    /// Fields are read in file order but applied in a different order; SetPosition and SetSpeed
    /// both take referenceWorldTime.
    /// </summary>
    private microedition.m3g.AnimationController LoadAnimationController(BinaryReader in_)
    {
        microedition.m3g.AnimationController object_ = new microedition.m3g.AnimationController();

        LoadObject3D(object_, in_);

        float speed = in_.ReadSingle();
        float weight = in_.ReadSingle();
        int activeIntervalStart = in_.ReadInt32();
        int activeIntervalEnd = in_.ReadInt32();
        float referenceSequenceTime = in_.ReadSingle();
        int referenceWorldTime = in_.ReadInt32();
        object_.SetActiveInterval(activeIntervalStart, activeIntervalEnd);
        object_.SetPosition(referenceSequenceTime, referenceWorldTime);
        object_.SetSpeed(speed, referenceWorldTime);
        object_.SetWeight(weight);

        return object_;
    }

    private microedition.m3g.AnimationTrack LoadAnimationTrack(BinaryReader in_)
    {
        microedition.m3g.AnimationTrack object_ = new microedition.m3g.AnimationTrack();

        LoadObject3D(object_, in_);

        microedition.m3g.KeyframeSequence keyframeSequence = LoadReference<microedition.m3g.KeyframeSequence>(in_);
        microedition.m3g.AnimationController animationController = LoadReference<microedition.m3g.AnimationController>(in_);
        int property = in_.ReadInt32();
        object_.SetKeyframeSequence(keyframeSequence);
        object_.SetProperty(property);
        object_.SetController(animationController);

        return object_;
    }

    /// <summary>
    /// User data 600 and 601 exist only after LoadObject3D has run. Each is decoded with a
    /// little-endian BinaryReader and used only at its exact size: 4 bytes for one LOD bias float,
    /// and 16 bytes for four RGBA floats.
    /// </summary>
    private microedition.m3g.Appearance LoadAppearance(BinaryReader in_)
    {
        microedition.m3g.Appearance appearance = new microedition.m3g.Appearance();

        LoadObject3D(appearance, in_);
        
        if (true) {
            MemoryBuffer lod_bias = appearance.GetUserData(600);
            if (lod_bias.GetSize() == 4) {
                System.IO.BinaryReader dis = new System.IO.BinaryReader(new MemoryStream(lod_bias.GetData()));
                float value = dis.ReadSingle();
                appearance.SetLODBias(value);
            }

            MemoryBuffer premultipliedAlpha = appearance.GetUserData(601);
            if (premultipliedAlpha.GetSize() == 16) {
                System.IO.BinaryReader dis = new System.IO.BinaryReader(new MemoryStream(premultipliedAlpha.GetData()));
                float r = dis.ReadSingle();
                float g = dis.ReadSingle();
                float b = dis.ReadSingle();
                float a = dis.ReadSingle();

                appearance.SetColor(r, g, b, a);
            }
        }
        
        // After the layer byte come four references, then a counted list of texture references
        // assigned to slots 0, 1, 2 and so on in order.
        sbyte layer      = in_.ReadSByte();
        microedition.m3g.CompositingMode compositingMode = LoadReference<microedition.m3g.CompositingMode>(in_);
        microedition.m3g.Fog fog = LoadReference<microedition.m3g.Fog>(in_);
        microedition.m3g.PolygonMode polygonMode = LoadReference<microedition.m3g.PolygonMode>(in_);
        microedition.m3g.Material material = LoadReference<microedition.m3g.Material>(in_);
        appearance.SetLayer(layer);
        appearance.SetCompositingMode(compositingMode);
        appearance.SetFog(fog);
        appearance.SetPolygonMode(polygonMode);
        appearance.SetMaterial(material);

        int textureCount = in_.ReadInt32();
        for (int i = 0; i < textureCount; i++) 
        {
            microedition.m3g.Texture2D texture2d = LoadReference<microedition.m3g.Texture2D>(in_);
            appearance.SetTexture(i, texture2d);
        }
        
        return appearance;
    }

    private microedition.m3g.Camera LoadCamera(BinaryReader in_)
    {
        microedition.m3g.Camera object_ = new microedition.m3g.Camera();

        LoadNode(object_, in_);
        
        // The matrix subtype is followed by 16 floats; any other value is followed by four floats,
        // and every value other than parallel is set up as a perspective camera.
        byte projectionType = in_.ReadByte();
        if(projectionType == (byte)CameraProjectionSubtype.M3G_MATRIX) {
            microedition.m3g.Transform transform = new microedition.m3g.Transform();
            float []matrix = new float[16];
            for (int i = 0; i < 16; i++) {
                matrix[i] = in_.ReadSingle();
            }
            transform.Set(matrix);
            object_.SetGeneric(transform);
        } else {
            float fovy               = in_.ReadSingle();
            float aspectRatio        = in_.ReadSingle();
            float near               = in_.ReadSingle();
            float far                = in_.ReadSingle();
            
            if(projectionType == (byte)CameraProjectionSubtype.M3G_PARALLEL) {
                object_.SetParallel(fovy, aspectRatio, near, far);
            } else {
                object_.SetPerspective(fovy, aspectRatio, near, far);
            }
        }
        return object_;
    }

    private microedition.m3g.CompositingMode LoadCompositingMode(BinaryReader in_)
    {
        microedition.m3g.CompositingMode object_ = new microedition.m3g.CompositingMode();

        LoadObject3D(object_, in_);
        
        sbyte depthTestEnable  = in_.ReadSByte();
        sbyte depthWriteEnable = in_.ReadSByte();
        sbyte colorWriteEnable = in_.ReadSByte();
        sbyte alphaWriteEnable = in_.ReadSByte();
        int blend            = in_.ReadInt32();
        float alpha          = in_.ReadSingle();
        float depthOffsetFactor = in_.ReadSingle();
        float depthOffsetUnits  = in_.ReadSingle();
        // A non-zero flag byte means enabled.
        object_.SetDepthTestEnable(depthTestEnable == 0 ? false : true);
        object_.SetDepthWriteEnable(depthWriteEnable == 0 ? false : true);
        object_.SetColorWriteEnable(colorWriteEnable == 0 ? false : true);
        object_.SetAlphaWriteEnable(alphaWriteEnable == 0 ? false : true);
        object_.SetBlending(blend);
        object_.SetAlphaThreshold(alpha);
        object_.SetDepthOffset(depthOffsetFactor, depthOffsetUnits);

        return object_;
    }

    /// <summary>
    /// When user data 900 names an external texture and externals are followed, the first object
    /// the cache returns for that name becomes the result. The image record is still read in full
    /// so that the stream stays aligned. Immutable images then carry palette and pixel data, which
    /// are read only when CanCommit allows and skipped by seeking otherwise.
    /// </summary>
    private microedition.m3g.Image2D LoadImage2D(BinaryReader in_)
    {
        microedition.m3g.Image2D object_ = new microedition.m3g.Image2D();
        microedition.m3g.Image2D result = null;

        LoadObject3D(object_, in_);

        // Check if external resource file name is set
        MemoryBuffer ext = object_.GetUserData(900);
        if (ext.GetSize() > 0 && m_FollowingExternals)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
            string external_texture = encoding.GetString(ext.GetData(), 0, ext.GetSize());
            if (external_texture != "")
            {
                // A name not starting with '/' is treated as relative and joined to the directory
                // given to Load.
                if (external_texture[0] != '/')
                    external_texture = Path.Join(m_ExternPath, external_texture);
                List<microedition.m3g.Object3D> texObjects = m_Cache.GetExternalTextureObjects(external_texture);
                if (texObjects.Count > 0)
                {
                    result = microedition.m3g.Image2D.m3g_cast(texObjects[0]);
                    result.LoadTexture();
                }
            }
        }

        byte format = in_.ReadByte();
        sbyte isMutable = in_.ReadSByte();
        int width = in_.ReadInt32();
        int height = in_.ReadInt32();

        microedition.m3g.Image2D.IsCompressedFormat(format);

        object_.Set((int)format, width, height);

        if (isMutable == 0)
        {
            int paletteSize = in_.ReadInt32();
            byte[] paletteData = null;
            if (object_.CanCommit())
            {
                if (paletteSize > 0)
                {
                    paletteData = new byte[paletteSize];
                    in_.BaseStream.Read(paletteData, 0, paletteSize);
                }
            }
            else
            {
                // Skips the palette by seeking, which needs a seekable stream.
                in_.BaseStream.Position += paletteSize;
            }

            int pixelDataSize = in_.ReadInt32();
            if (object_.CanCommit() && pixelDataSize > 0)
            {
                // Uses the paletted commit when a palette was read, a buffered commit for more
                // than one mip level, and otherwise lets Commit read pixelDataSize bytes straight
                // from in_.
                if (paletteData != null)
                {
                    byte[] pixelData = new byte[pixelDataSize];
                    in_.BaseStream.Read(pixelData, 0, pixelDataSize);
                    object_.Commit(paletteData, pixelData);
                    pixelData = null;
                }
                else if (object_.GetNumMipMapLevels() > 1)
                {
                    byte[] pixelData = new byte[pixelDataSize];
                    in_.BaseStream.Read(pixelData, 0, pixelDataSize);
                    object_.Commit(pixelData, 0);
                    pixelData = null;
                }
                else
                {
                    object_.Commit(in_, pixelDataSize, currentPath, currentObject);
                }
            }
            else
            {
                in_.BaseStream.Position += pixelDataSize;
            }
        }

        if(null != result)
            return result;
        return object_;
    }

    /// <summary>
    /// The format byte picks either a single first index, read as Int32, byte or UInt16, or an
    /// explicit counted index array. Any other value reads nothing more.
    /// </summary>
    private void LoadIndexBuffer(microedition.m3g.IndexBuffer object_, BinaryReader in_)
    {
        LoadObject3D(object_, in_);

        byte vertexFormat = in_.ReadByte();
        switch(vertexFormat)
        {
            case (byte) IndexBufferSubtype.M3G_BYTE:
                {
                    int index = in_.ReadInt32();
                    object_.SetFirstIndex(index);
                }
                break;
            case (byte) IndexBufferSubtype.M3G_UBYTE:
                {
                    byte index = in_.ReadByte();
                    object_.SetFirstIndex(index);
                }
                break;
            case (byte) IndexBufferSubtype.M3G_USHORT:
                {
                    ushort index = in_.ReadUInt16();
                    object_.SetFirstIndex(index);
                }
                break;
            case (byte) IndexBufferSubtype.M3G_INT:
                {
                    int indexCount = in_.ReadInt32();
                    int[] indices = new int[indexCount];
                    for (int i = 0; i < indexCount; i++) 
                    {
                        int index = in_.ReadInt32();
                        indices[i] = index;
                    }
                    object_.SetIndices(indices);
                }
                break;
            case (byte) IndexBufferSubtype.M3G_UBYTE_ARRAY:
                {
                    int indexCount = in_.ReadInt32();
                    short[] indices = new short[indexCount];
                    for (int i = 0; i < indexCount; i++) 
                    {
                        byte index = in_.ReadByte();
                        // Byte indices are widened to short, so 0..255 keep their values.
                        indices[i] = index;
                    }
                    object_.SetIndices(indices);
                }
                break;
            case (byte) IndexBufferSubtype.M3G_SHORT_ARRAY:
                {
                    int indexCount = in_.ReadInt32();
                    short[] indices = new short[indexCount];
                    for (int i = 0; i < indexCount; i++) 
                    {
                        short index = in_.ReadInt16();
                        indices[i] = index;
                    }
                    object_.SetIndices(indices);
                }
                break;
        }
    }

    /// <summary>
    /// Encoding 0 stores raw floats per keyframe, and encoding 2 stores UInt16 values with a
    /// per-component scale and bias; any other encoding reads no keyframes. For encoding 2,
    /// componentCount must be at most 4, the size of bias and scale.
    /// </summary>
    private microedition.m3g.KeyframeSequence LoadKeyframeSequence(BinaryReader in_)
    {
        microedition.m3g.KeyframeSequence object_ = new microedition.m3g.KeyframeSequence();

        LoadObject3D(object_, in_);
        
        byte interpolation = in_.ReadByte();
        byte repeatMode = in_.ReadByte();
        byte encoding = in_.ReadByte();
        int duration = in_.ReadInt32();
        int validRangeFirst = in_.ReadInt32();
        int validRangeLast = in_.ReadInt32();
        int componentCount = in_.ReadInt32();
        int keyframeCount = in_.ReadInt32();
        
        object_.SetInterpolation(interpolation);
        object_.SetRepeatMode(repeatMode);
        object_.SetDuration(duration);
        object_.SetEncoding(encoding == 2 ? true : false);
        object_.SetKeyframeSize(keyframeCount, componentCount);
        object_.SetValidRange(validRangeFirst, validRangeLast);
        
       switch (encoding)
       {
        case 0:
            {
                float[] values = new float[componentCount];
                for (int i = 0; i < keyframeCount; i++) 
                {
                    int time = in_.ReadInt32();
                    for (int j = 0; j < componentCount; j++) 
                    {
                        values[j] = in_.ReadSingle();
                    }
                    object_.SetKeyframe(i, time, values);
                }
            }
            break;
        case 2:
            {
                float[] bias = new float[4];
                float[] scale = new float[4];
                int j = 0;
                for (; j < componentCount; j++) 
                {
                    bias[j] = in_.ReadSingle();
                }
                for (j = 0; j < componentCount; j++) 
                {
                    // Stored scale is divided by 65535; for example, 2.0 becomes about 0.0000305.
                    scale[j] = in_.ReadSingle() * 1.0f / 65535.0f;
                }
                object_.SetScaleAndBias(scale, bias);
                ushort[] values = new ushort[componentCount];
                for (int i = 0; i < keyframeCount; i++) 
                {
                    int time = in_.ReadInt32();
                    for (j = 0; j < componentCount; j++) 
                    {
                        values[j] = in_.ReadUInt16();
                    }
                    object_.SetScaleBiasedKeyframe(i, time, values);
                }
            }
            break;
        }

        return object_;
    }

    /// <summary>
    /// After the node part come a vertex buffer reference and a counted list of submesh references,
    /// assigned to slots by order.
    /// </summary>
    private void LoadMesh(microedition.m3g.Mesh object_, BinaryReader in_)
    {
        LoadNode(object_, in_);

        microedition.m3g.VertexBuffer vertexBuffer = LoadReference<microedition.m3g.VertexBuffer>(in_);

        object_.SetVertexBuffer(vertexBuffer);

        int submeshCount = in_.ReadInt32();
        object_.SetSubmeshCount(submeshCount);

        for (int i = 0; i < submeshCount; i++) 
        {
            microedition.m3g.Submesh submesh = LoadReference<microedition.m3g.Submesh>(in_);
            object_.SetSubmesh(i, submesh);
        }
    }

    /// <summary>
    /// After the mesh part come a skeleton reference, bone index and weight arrays, and a counted
    /// bone palette. The bone influences are applied last, to the vertex buffer the mesh already
    /// holds.
    /// </summary>
    private microedition.m3g.SkinnedMesh LoadSkinnedMesh(BinaryReader in_)
    {
        microedition.m3g.SkinnedMesh object_ = new microedition.m3g.SkinnedMesh();

        LoadMesh(object_, in_);

        microedition.m3g.Group skeleton = LoadReference<microedition.m3g.Group>(in_);
        object_.SetSkeleton(skeleton);
        microedition.m3g.VertexArray boneIndices = LoadReference<microedition.m3g.VertexArray>(in_);
        microedition.m3g.VertexArray boneWeights = LoadReference<microedition.m3g.VertexArray>(in_);

        int bonePaletteSize = in_.ReadInt32();
        object_.SetBonePaletteSize(bonePaletteSize);

        for (int i = 0; i < bonePaletteSize; i++) 
        {
            microedition.m3g.Node boneEntry = LoadReference<microedition.m3g.Node>(in_);
            object_.SetBonePaletteEntry(i, boneEntry);
        }

        object_.GetVertexBuffer().SetBoneInfluences(boneIndices, boneWeights);

        return object_;
    }

    private microedition.m3g.PolygonMode LoadPolygonMode(BinaryReader in_)
    {
        microedition.m3g.PolygonMode object_ = new microedition.m3g.PolygonMode();

        LoadObject3D(object_, in_);
        
        byte culling          = in_.ReadByte();
        byte shading          = in_.ReadByte();
        byte winding          = in_.ReadByte();
        sbyte twoSidedLighting = in_.ReadSByte();
        sbyte localCameraLighting = in_.ReadSByte();
        sbyte perspectiveCorrection = in_.ReadSByte();
        object_.SetCulling(culling);
        object_.SetWinding(winding);
        object_.SetTwoSidedLightingEnable(twoSidedLighting == 0 ? false : true);
        object_.SetLocalCameraLightingEnable(localCameraLighting == 0 ? false : true);
        object_.SetPerspectiveCorrectionEnable(perspectiveCorrection == 0 ? false : true);

        return object_;
    }

    private microedition.m3g.Texture2D LoadTexture2D(BinaryReader in_)
    {
        microedition.m3g.Texture2D object_ = new microedition.m3g.Texture2D();

        LoadTransformable(object_, in_);

        microedition.m3g.Image2D image = LoadReference<microedition.m3g.Image2D>(in_);

        object_.SetImage(image);
        
        {
            // Eight bytes are read as one block: blend colour, blend mode, two wrap modes and two
            // filters.
            byte blendR = in_.ReadByte();
            byte blendG = in_.ReadByte();
            byte blendB = in_.ReadByte();
            byte mode = in_.ReadByte();
            byte wrapS = in_.ReadByte();
            byte wrapT = in_.ReadByte();
            byte minFilter = in_.ReadByte();
            byte maxFilter = in_.ReadByte();
            
            // Packs the blend colour as 0xRRGGBB; for example, R=255, G=128, B=0 gives 0xFF8000.
            int blendColor = blendR << 16 | blendG << 8 | blendB;
            object_.SetBlendColor(blendColor);
            object_.SetBlending(mode);
            object_.SetWrapping(wrapS, wrapT);
            object_.SetFiltering(minFilter, maxFilter);
        }

        return object_;
    }

    private microedition.m3g.IndexBuffer LoadTriangleStripArray(BinaryReader in_)
    {
        LoadIndexBuffer(s_TriangleStripArray, in_);

        // Strip lengths are read directly from the stream after the index data.
        s_TriangleStripArray.SetStripLengths(in_);

        // Returns what CommitDuplicate produces; the shared scratch array is refilled by the next
        // call.
        return s_TriangleStripArray.CommitDuplicate();
    }

    private microedition.m3g.VertexArray LoadVertexArray(BinaryReader in_)
    {
        microedition.m3g.VertexArray object_ = new microedition.m3g.VertexArray();

        LoadObject3D(object_, in_);

        byte vertexFormat = in_.ReadByte();
        byte componentCount = in_.ReadByte();
        byte encoding = in_.ReadByte();
        // The vertex count is a UInt16, so at most 65535 vertices. Data follows only for encoding
        // 0, and SHORT and HALF both go through SetShortHalf.
        ushort vertexCount = in_.ReadUInt16();
        object_.SetFormat(vertexCount, componentCount, vertexFormat);

        if (encoding == 0)
        {
            switch(vertexFormat)
            {
                case (byte) VertexArraySubtype.M3G_BYTE:
                    object_.SetByte(0, vertexCount, in_);
                    break;
                case (byte) VertexArraySubtype.M3G_SHORT:
                    object_.SetShortHalf(0, vertexCount, in_);
                    break;
                case (byte) VertexArraySubtype.M3G_FIXED:
                    object_.SetFixed(0, vertexCount, in_);
                    break;
                case (byte) VertexArraySubtype.M3G_FLOAT:
                    object_.SetFloat(0, vertexCount, in_);
                    break;
                case (byte) VertexArraySubtype.M3G_HALF:
                    object_.SetShortHalf(0, vertexCount, in_);
                    break;
            }
        }

        return object_;
    }

    private microedition.m3g.VertexBuffer LoadVertexBuffer(BinaryReader in_)
    {
        microedition.m3g.VertexBuffer object_ = new microedition.m3g.VertexBuffer();

        LoadObject3D(object_, in_);
        
        byte defaultColorR = in_.ReadByte();
        byte defaultColorG = in_.ReadByte();
        byte defaultColorB = in_.ReadByte();
        byte defaultColorA = in_.ReadByte();
        // Packs the colour as 0xAARRGGBB; for example, R=0x10, G=0x20, B=0x30, A=0xFF gives
        // 0xFF102030.
        object_.SetDefaultColor((defaultColorR << 16) | (defaultColorG << 8) | defaultColorB | (defaultColorA << 24));

        microedition.m3g.VertexArray positions = LoadReference<microedition.m3g.VertexArray>(in_);

        float []positionBias = new float[3];
        for (int i = 0; i < 3; i++) 
        {
            positionBias[i] = in_.ReadSingle();
        }
        float positionScale = in_.ReadSingle();
        object_.SetPositions(positions, positionScale, positionBias);

        microedition.m3g.VertexArray normals = LoadReference<microedition.m3g.VertexArray>(in_);

        object_.SetNormals(normals);

        microedition.m3g.VertexArray colors = LoadReference<microedition.m3g.VertexArray>(in_);

        object_.SetColors(colors);

        int texturecoordsCount = in_.ReadInt32();
        // Every texture coordinate entry is read so the stream stays aligned, but only sets 0 and
        // 1 are applied.
        for (int i = 0; i < texturecoordsCount; i++) 
        {
            microedition.m3g.VertexArray textureCoords = LoadReference<microedition.m3g.VertexArray>(in_);

            float[] textureCoordBias = new float[3];
            for (int j = 0; j < 3; j++) 
            {
                textureCoordBias[j] = in_.ReadSingle();
            }
            float textureCoordScale = in_.ReadSingle();
            if (i < 2) 
            {
                object_.SetTexCoords(i, textureCoords, textureCoordScale, textureCoordBias);
            }
        }

        return object_;
    }

    private microedition.m3g.World LoadWorld(BinaryReader in_)
    {
        microedition.m3g.World object_ = new microedition.m3g.World();

        LoadGroup(object_, in_);

        // After the group part come the active camera and background references; a background
        // reference resolves to null because LoadObject creates no background objects.
        microedition.m3g.Camera activeCamera = LoadReference<microedition.m3g.Camera>(in_);
        microedition.m3g.Background background = LoadReference<microedition.m3g.Background>(in_);

        object_.SetActiveCamera(activeCamera);
        object_.SetBackground(background);

        return object_;
    }

    private microedition.m3g.Submesh LoadSubmesh(BinaryReader in_)
    {
        microedition.m3g.Submesh object_ = new microedition.m3g.Submesh();

        LoadObject3D(object_, in_);
        
        microedition.m3g.IndexBuffer indexBuffer = LoadReference<microedition.m3g.IndexBuffer>(in_);
        microedition.m3g.AppearanceBase appearance = LoadReference<microedition.m3g.AppearanceBase>(in_);

        object_.SetIndexBuffer(indexBuffer);
        object_.SetAppearance(appearance);
        
        return object_;
    }

    /// <summary>
    /// Returns false at the end of the stream or when the first byte is not zero; that byte is
    /// consumed. totalSectionLength counts from the section's first byte and includes the 4-byte
    /// checksum. For example, a section at 12 with length 100 reads objects while the position is
    /// below 108, reads the checksum at 108, and ends at 112.
    /// </summary>
    private bool LoadSection(BinaryReader in_ )
    {
        int sectionPosition = (int)in_.BaseStream.Position;
        if (in_.BaseStream.Position >= in_.BaseStream.Length) {
            return false;
        }

        sbyte id = in_.ReadSByte();
        if (id != 0x00) {
            return false;
        }

        int totalSectionLength = in_.ReadInt32();
        int uncompressedLength = in_.ReadInt32();

        // LoadObject always returns true, so only the position check ends the loop.
        while (LoadObject(in_)) 
        {
          ++currentObject;
          if(in_.BaseStream.Position >= sectionPosition + totalSectionLength - 4)
            break; 
        }
        in_.ReadUInt32(); // read Checksum

        int finalPosition = sectionPosition + totalSectionLength;
        if (in_.BaseStream.Position != finalPosition) 
        {
            // Seeks to the declared end whether the objects under-read or over-read.
            in_.BaseStream.Position = finalPosition;
        }

        return true;
    }

    /// <summary>
    /// Reads the type byte and length, dispatches to the matching reader, and always appends one
    /// slot, even for types that build no object. It then seeks to the declared end of the object,
    /// which corrects any reader that read too few or too many bytes.
    /// </summary>
    private bool LoadObject( BinaryReader in_ )
    {
        byte objectType = in_.ReadByte();
        int length = in_.ReadInt32();

        int position = (int)in_.BaseStream.Position;

        microedition.m3g.Object3D object_ = null;

        switch (objectType) 
        {
            // The file header is read and discarded, and its slot holds null.
            case (byte)Object3DSubtype.M3G_OBJECT3D:
                {
                    byte versionMajor = in_.ReadByte();
                    byte versionMinor = in_.ReadByte();
                    byte hasExternalReferences = in_.ReadByte();
                    int totalFileSize = in_.ReadInt32();
                    int approximateContentSize = in_.ReadInt32();
                    string authoringField = "";
                    char ch;
                    // The authoring string is read one byte at a time up to and including a zero
                    // byte.
                    do {
                        ch = (char)in_.ReadSByte();
                        authoringField += new string(ch, 1);
                    } while (ch != 0);
                }
                break;
            case (byte)Object3DSubtype.M3G_ANIMATIONCONTROLLER:
                object_ = LoadAnimationController(in_);
                break;
            case (byte)Object3DSubtype.M3G_ANIMATIONTRACK:
                object_ = LoadAnimationTrack(in_);
                break;
            case (byte)Object3DSubtype.M3G_APPEARANCE:
                object_ = LoadAppearance(in_);
                break;
            // Background, fog, light, material and morphing mesh records are skipped, leaving null
            // slots; references to them resolve to null.
            case (byte)Object3DSubtype.M3G_BACKGROUND:
                break;
            case (byte)Object3DSubtype.M3G_CAMERA:
                object_ = LoadCamera(in_);
                break;
            case (byte)Object3DSubtype.M3G_COMPOSITINGMODE:
                object_ = LoadCompositingMode(in_);
                break;
            case (byte)Object3DSubtype.M3G_FOG:
                break;
            case (byte)Object3DSubtype.M3G_POLYGONMODE:
                object_ = LoadPolygonMode(in_);
                break;
            case (byte)Object3DSubtype.M3G_GROUP:
                object_ = new microedition.m3g.Group();
                LoadGroup(object_ as microedition.m3g.Group, in_);
                break;
            case (byte)Object3DSubtype.M3G_IMAGE2D:
                object_ = LoadImage2D(in_);
                break;
            case (byte)Object3DSubtype.M3G_TRIANGLESTRIPARRAY:
                object_ = LoadTriangleStripArray(in_);
                break;
            case (byte)Object3DSubtype.M3G_LIGHT:
                break;
            case (byte)Object3DSubtype.M3G_MATERIAL:
                break;
            case (byte)Object3DSubtype.M3G_MESH:
                object_ = new microedition.m3g.Mesh();
                LoadMesh(object_ as microedition.m3g.Mesh, in_);
                break;
            case (byte)Object3DSubtype.M3G_MORPHINGMESH:
                break;
            case (byte)Object3DSubtype.M3G_SKINNEDMESH:
                object_ = LoadSkinnedMesh(in_);
                break;
            case (byte)Object3DSubtype.M3G_TEXTURE2D:
                object_ = LoadTexture2D(in_);
                break;
            case (byte)Object3DSubtype.M3G_KEYFRAMESEQUENCE:
                object_ = LoadKeyframeSequence(in_);
                break;
            case (byte)Object3DSubtype.M3G_VERTEXARRAY:
                object_ = LoadVertexArray(in_);
                break;
            case (byte)Object3DSubtype.M3G_VERTEXBUFFER:
                object_ = LoadVertexBuffer(in_);
                break;
            case (byte)Object3DSubtype.M3G_WORLD:
                object_ = LoadWorld(in_);
                break;
            case (byte) Object3DSubtype.M3G_SUBMESH:
                // For internal usage
                object_ = LoadSubmesh(in_);
                break;
        }

        FileObject newObj = new FileObject();
        newObj.object_ = object_;
        // Only non-null objects start as root; null slots still keep later indices aligned with
        // file order.
        if (object_ != null)
            newObj.root = true;
        m_Objects.Add(newObj);

        if (in_.BaseStream.Position - position != length) {
            in_.BaseStream.Position = position + length;
        }

        return true;
    }

      /// <summary>
      /// Index-addressed table of loaded objects, filled by LoadObject and read by LoadReference.
      /// </summary>
      List<FileObject> m_Objects;
      ObjectCache m_Cache;
      /// <summary>
      /// Directory that relative external texture names are joined to.
      /// </summary>
      string m_ExternPath;
      bool m_FollowingExternals;
      /// <summary>
      /// Chosen from the file identifier; LoadAnimationGroup reads animation data only for version
      /// 2.
      /// </summary>
      M3GVersionIdentifier m_Version;
  }

}
