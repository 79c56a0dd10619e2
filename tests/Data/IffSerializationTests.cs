using System.Collections.Generic;
using cynovik;
using cynovik.serialization_old;
using Xunit;

namespace Tests.Data
{
    public class IffSerializationTests
    {
        /// <summary>
        /// Allocate gives an empty Emitter, and Construct fills Count from the reader's
        /// ParticleCount.
        /// </summary>
        private class EmitterType : SerializableType
        {
            public EmitterType() : base("Emitter", 1) { }
            public override Serializable Allocate() { return new Emitter(); }
            public override void Construct(Serializable data, Deserializer d) { ((Emitter)data).Count = d.GetUnsignedInt("ParticleCount"); }
        }

        private class Emitter : Serializable
        {
            public static EmitterType s_Type = new EmitterType();
            public uint Count;
            public string Mask;
            /// <summary>
            /// This hides object.GetType with 'new' and returns the serialization type, not the
            /// runtime type.
            /// </summary>
            public new SerializableType GetType() { return s_Type; }
            public void Serialize(Serializer s)
            {
                // MaskFile is written only when a mask is set, so the first emitter reads back
                // with the "" default.
                if (Mask != null)
                {
                    s.SetString("MaskFile", Mask);
                }
                s.SetUnsignedInt("ParticleCount", Count);
            }
        }

        // A particle effect written the way the particle files are laid out: a root with a list of children.
        private static IFFChunk WriteEffect()
        {
            SerializationEngine engine = SerializationEngine.Create();
            Serializer root = engine.GetRoot("effect");
            root.SetFloat("EmissionRate", 2.5f);
            root.SetBoolean("Sorted", true);
            root.SetString("TextureFile", "smoke.png");
            root.SetArrayFloat("Acceleration", new float[] { 0.0f, -9.8f, 1.0f });
            Emitter first = new Emitter { Count = 40 };
            Emitter second = new Emitter { Count = 8, Mask = "mask.png" };
            // The same emitter appears twice, so the list holds three entries with only two
            // distinct instances.
            root.SetStructArray("Children", new List<Serializable> { first, second, first });
            return engine.Write();
        }

        [Fact]
        public void WrittenEffectReadsBackWithSameFieldsAndDefaults()
        {
            DeserializationEngine engine = DeserializationEngine.Create(WriteEffect());
            Deserializer root = engine.GetRoot("effect");

            Assert.True(root.Valid());
            Assert.Equal(2.5f, root.GetFloat("EmissionRate"));
            Assert.True(root.GetBoolean("Sorted"));
            Assert.Equal("smoke.png", root.GetString("TextureFile"));
            Assert.Equal(new float[] { 0.0f, -9.8f, 1.0f }, root.GetArrayFloat("Acceleration"));
            Assert.Equal(0.75f, root.GetFloat("DepthOffset", 0.75f));
            Assert.True(root.GetBoolean("DepthTest", true));

            // Only the children written with type "Emitter" are returned, and asking for
            // "Keyframe" gives an empty list.
            List<Deserializer> children = root.GetStructArrayWithType("Children", "Emitter");
            Assert.Equal(3, children.Count);
            Assert.Equal(40u, children[0].GetUnsignedInt("ParticleCount"));
            Assert.Equal(8u, children[1].GetUnsignedInt("ParticleCount"));
            Assert.Equal("mask.png", children[1].GetString("MaskFile"));
            Assert.Equal("", children[0].GetString("MaskFile"));
            Assert.Empty(root.GetStructArrayWithType("Children", "Keyframe"));
            Assert.False(engine.GetRoot("other").Valid());
        }

        [Fact]
        public void OnlyRegisteredTypesAreRebuilt()
        {
            DeserializationEngine engine = DeserializationEngine.Create(WriteEffect());
            Deserializer root = engine.GetRoot("effect");

            // Instance 1 is the root (a type the game has not registered), instance 2 the first emitter.
            Assert.Null(engine.DeserializePointer(1, root));
            Emitter emitter = (Emitter)engine.DeserializePointer(2, root);
            Assert.Equal(40u, emitter.Count);
            // A second request for the same instance returns the object built the first time, not
            // a new one.
            Assert.Same(emitter, engine.DeserializePointer(2, root));
        }

        [Fact]
        public void DamagedOrIncompleteDataIsRefused()
        {
            IFFChunk damaged = WriteEffect();
            // Changing one byte of the DATA chunk makes Create return null rather than a partial
            // engine.
            damaged.GetNamedChild("DATA").GetChunkData()[4] ^= 0x55;
            Assert.Null(DeserializationEngine.Create(damaged));

            IFFChunk incomplete = WriteEffect();
            // Without the ROOT child the data is incomplete, and Create returns null.
            incomplete.DeleteChild(incomplete.FindChild("ROOT"));
            Assert.Null(DeserializationEngine.Create(incomplete));
        }
    }
}
