using System;
using System.Collections.Generic;
using System.IO;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using cynovik.serialization.serialization;
using general.components;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;
using Path = System.IO.Path;

namespace Tests.Data
{
    public class SceneTests
    {
        /// <summary>
        /// Each update logs name plus milliseconds, so the test can check both the order and which
        /// timestep reached which component.
        /// </summary>
        private class CountingComponent : UpdateComponent
        {
            public List<string> log;
            public string name;
            /// <summary>
            /// The layer name passed to the base decides which manager layer updates this
            /// component.
            /// </summary>
            public CountingComponent(string layer) : base(layer) { }
            public override void Update(Timestep timestep) { log.Add(name + timestep.GetMilliseconds()); }
        }

        private static FieldType Type(PrimitiveType type) { return new FieldType(type); }

        // A scene database as the level tools write it: asset -> data -> actors, each with components.
        private static Database MakeScene()
        {
            Database db = new Database();
            Struct asset = db.CreateStruct("Asset");
            asset.AddField("data", Type(PrimitiveType.PrimitiveTypeReference));
            Struct vector = db.CreateStruct("Vector3Data");
            foreach (string axis in new string[] { "x", "y", "z" })
            {
                vector.AddField(axis, Type(PrimitiveType.PrimitiveTypeFloat));
            }
            Struct transform = db.CreateStruct("TransformComponent");
            // Inline struct fields refer to vector by its struct index, so vector has to be
            // created before transform's fields are added.
            transform.AddField("LocalTranslation", new FieldType(PrimitiveType.PrimitiveTypeInlineStruct, vector.GetStructIndex()));
            transform.AddField("LocalScale", new FieldType(PrimitiveType.PrimitiveTypeInlineStruct, vector.GetStructIndex()));
            Struct update = db.CreateStruct("UpdateComponent");
            update.AddField("LayerName", Type(PrimitiveType.PrimitiveTypeString));
            // This struct has no fields and no registered component type, so the scene drops it
            // (see the count of 2 below).
            Struct unknown = db.CreateStruct("MysteryComponent");

            Object car = db.CreateObject();
            // Names are written capitalised, and the test looks the actors up as "car" and
            // "wheel".
            car.Set("name", "Car");
            // Unlike the Resize pattern, this array is made with all 3 slots and filled by index.
            Array components = db.CreateArray(Type(PrimitiveType.PrimitiveTypeReference), 3);
            Object t = db.CreateObject(transform);
            // Only x and z are set on the translation and only y on the scale; the other axes stay
            // at their defaults.
            Object translation = t.GetObject("LocalTranslation");
            translation.Set<float>("x", 1.0f);
            translation.Set<float>("z", -3.0f);
            t.GetObject("LocalScale").Set<float>("y", 2.0f);
            components.Set<Object>(0, t);
            Object u = db.CreateObject(update);
            u.Set("LayerName", "ShadowComponent");
            components.Set<Object>(1, u);
            components.Set<Object>(2, db.CreateObject(unknown));
            car.Set<Array>("components", components);

            Object wheel = db.CreateObject();
            wheel.Set("name", "Wheel");
            Array children = db.CreateArray(Type(PrimitiveType.PrimitiveTypeReference), 1);
            children.Set<Object>(0, wheel);
            car.Set<Array>("children", children);

            Array actors = db.CreateArray(Type(PrimitiveType.PrimitiveTypeReference), 1);
            actors.Set<Object>(0, car);
            Object data = db.CreateObject();
            data.Set<Array>("actors", actors);
            Object assetObject = db.CreateObject(asset);
            assetObject.Set<Object>("data", data);
            db.GetRoot().Set<Object>("asset", assetObject);
            return db;
        }

        [Fact]
        public void WrittenSceneDeserializesToTheSameActorsAndComponents()
        {
            // The types must be registered before deserializing; otherwise their components would
            // be left out like MysteryComponent.
            ComponentType.RegisterComponentType(TransformComponent.Type());
            ComponentType.RegisterComponentType(UpdateComponent.Type());
            string name = "datatests_scene.sb";
            // Disposing the file flushes and closes it before the scene is read back.
            using (Stream file = File.Create(Path.Combine(AppContext.BaseDirectory, name)))
            {
                Assert.True(MakeScene().Save(file));
            }
            // The scene is read through the VFS as "/" + name, so the mount at "/" must reach the
            // file written above.
            VFS.GetVFS().Mount(new WP7_FileSystem(), "", "/");

            Scene scene = SceneDeserializer.Deserialize("/" + name, null);

            Actor car = scene.GetActor("car");
            Assert.Single(scene.GetRootActors());
            Assert.Equal("wheel", car.GetChildren()[0].GetName());
            Assert.Equal("/car/wheel", car.GetChildren()[0].GetPath());
            // The unknown component type is left out; the known ones are read with their fields.
            Assert.Equal(2, car.GetComponents().Count);
            TransformComponent transform = car.GetTransformComponent();
            Assert.Equal(1.0f, transform.GetLocalPosition().mX);
            Assert.Equal(-3.0f, transform.GetLocalPosition().mZ);
            Assert.Equal(2.0f, transform.GetLocalScale().mY);
            Assert.Equal("ShadowComponent", car.GetComponent<UpdateComponent>(UpdateComponent.Type()).GetLayerName());
        }

        [Fact]
        public void UnknownOrMissingSceneFilesGiveNoScene()
        {
            Assert.Null(SceneDeserializer.Deserialize("/datatests_missing.sb", null));
            Assert.Null(ComponentType.GetComponentType("MysteryComponent"));
        }

        [Fact]
        public void ComponentTypesRegisterOnceAndKnowTheirBases()
        {
            ComponentType baseType = new ComponentType("DataTestsBase", Component.Type());
            ComponentType derived = new ComponentType("DataTestsDerived", baseType);
            ComponentType.RegisterComponentType(baseType);
            // A second registration under a name already taken does not replace the first, as the
            // Same assert checks.
            ComponentType.RegisterComponentType(new ComponentType("DataTestsBase", null));

            Assert.Same(baseType, ComponentType.GetComponentType("DataTestsBase"));
            Assert.True(derived.IsOfType(baseType));
            // IsOfType follows the base chain, so two levels up still matches, but a base is never
            // of its derived type.
            Assert.True(derived.IsOfType(Component.Type()));
            Assert.False(baseType.IsOfType(derived));
        }

        [Fact]
        public void ComponentsUpdateByLayerPriorityAndKind()
        {
            List<string> log = new List<string>();
            ComponentUpdateManager manager = new ComponentUpdateManager();
            // Higher priority runs first: Animation (5) logs before Shadow (2).
            manager.AddLayer("AnimationComponent", 5);
            manager.AddLayer("ShadowComponent", 2);
            // This is a fixed update layer, so its component logs only from FixedUpdate, with the
            // 10 ms step.
            manager.AddLayer("ChopperComponent", 1, ComponentUpdateManager.UpdateType.FixedUpdateComponent);

            Actor root = new Actor("Root");
            Actor child = new Actor("Child");
            root.AddChild(child);
            root.AddComponent(new CountingComponent("ShadowComponent") { log = log, name = "ShadowComponent" });
            // An actor holds one component of a type: the others go on actors of their own.
            foreach (string layer in new string[] { "Elsewhere", "ChopperComponent" })
            {
                Actor holder = new Actor(layer);
                holder.AddComponent(new CountingComponent(layer) { log = log, name = layer });
                root.AddChild(holder);
            }
            CountingComponent animation = new CountingComponent("AnimationComponent") { log = log, name = "AnimationComponent" };
            child.AddComponent(animation);
            manager.AddActor(root);

            // Before Activate, a frame update reaches no component.
            manager.FrameUpdate(new Timestep(16));
            Assert.Empty(log);

            manager.Activate();
            manager.FrameUpdate(new Timestep(16));
            manager.FixedUpdate(new Timestep(10));
            Assert.Equal(new string[] { "AnimationComponent16", "ShadowComponent16", "Elsewhere16", "ChopperComponent10" }, log);

            log.Clear();
            // Disabling the child removes only its Animation component, and the siblings on root
            // still run.
            child.SetEnabled(false);
            manager.FrameUpdate(new Timestep(16));
            Assert.Equal(new string[] { "ShadowComponent16", "Elsewhere16" }, log);

            log.Clear();
            // Removing root takes the whole tree out, including the children added under it.
            manager.RemoveActor(root);
            manager.FrameUpdate(new Timestep(16));
            Assert.Empty(log);
        }
    }
}
