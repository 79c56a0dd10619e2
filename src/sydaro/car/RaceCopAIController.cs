/*
 * Switches a car's light meshes and tail lights together. On load it resolves each path in
 * LightMeshArray to a mesh component, keeps that mesh's actor and disables it. When the component
 * is added to a scene, it walks up to the root actor and collects the brake light components
 * beneath it. EnableLights then toggles the stored light actors and passes the flag on to each
 * brake light.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cynovik.componentsold;
using Vectormath.Aos;
using cynovik.math;
using sydaro.car;
using sydaro.physics;
using sydaro.traffic;
using sydaro.track;
using sydaro.debug;
using general.components;
using cynovik;
using general.math;
using sydaro.cameras;
using sydaro.driveractions;
using cynovik.componentsold.transforms;
using sydaro.layers;
using Event = cynovik.Event;
using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;

namespace sydaro.car
{
    /// <summary>
    /// Switches the light meshes and the brake lights of the attached car on and off.
    /// </summary>
    public class LightsComponent : Component
    {
        public LightsComponent()
        {
            m_HeadLights = new List<Actor>();
            m_BrakeLights = new List<BrakelightComponent>();
        }

        public new static ComponentType Type()
        {
            return s_ComponentType;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new LightsComponent();
        }

        /// <summary>
        /// Serialized data goes through LoadData, with the scene deserializer acting as the lookup.
        /// </summary>
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            component.LoadData(sceneDeserializer, object_);
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            Actor actor;

            actor = GetActorUnsafe();
            // Climbing to the root lets brake lights anywhere on the vehicle be found, not only
            // those under this actor.
            while (actor.GetParent() != null)
            {
                actor = actor.GetParent();
            }

            actor.GetComponentsInChildren<BrakelightComponent>(m_BrakeLights);
        }

        /// <summary>
        /// Loads the light meshes from the serialized data.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            Array meshArray;

            meshArray = object_.GetArray("LightMeshArray");
            // Entries are appended to m_HeadLights in array order on each call.
            for (int meshIndex = 0; meshIndex < meshArray.Size(); meshIndex++)
            {
                Object meshObject;
                string meshPath;
                cynovik.componentsold.m3g.MeshComponent meshComponent;

                meshObject = meshArray.GetObject(meshIndex);
                meshPath = meshObject.GetString("path");
                meshComponent = (lookup.FindComponent(meshPath, cynovik.componentsold.m3g.MeshComponent.Type()) as cynovik.componentsold.m3g.MeshComponent);
                // The actor is stored rather than the mesh component, so EnableLights enables or
                // disables the whole actor.
                m_HeadLights.Add(meshComponent.GetActorUnsafe());

                //All of these lights should be off by default.
                meshComponent.GetActorUnsafe().SetEnabled(false);
            }
        }

        public void EnableLights(bool enable)
        {
            for (int lightOffset = 0; lightOffset < m_HeadLights.Count; lightOffset++)
            {
                if (m_HeadLights[lightOffset] != null)
                {
                    m_HeadLights[lightOffset].SetEnabled(enable);
                }
            }

            for (int lightIndex = 0; lightIndex < m_BrakeLights.Count; ++lightIndex)
            {
                // Brake lights are not switched on or off directly; the flag only decides whether
                // BrakelightComponent shows them dimmed all the time or only while braking.
                m_BrakeLights[lightIndex].SetTailLightsEnabled(enable);
            }
        }

        //List of lights that this component controls.
        List<cynovik.componentsold.Actor> m_HeadLights;
        List<BrakelightComponent> m_BrakeLights;

        /// <summary>
        /// Registered under the name "LightsComponent" as a direct subtype of Component.
        /// </summary>
        private static ComponentType s_ComponentType = new ComponentType("LightsComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
    }
}
