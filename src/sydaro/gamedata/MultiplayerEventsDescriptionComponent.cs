/*
 * Loads a list of event prefabs named in serialized data and keeps three lists that share the same
 * index: the prefab actor, its race description component and its race ID. Deserialize is
 * registered through the component type and passes the serialized object to LoadData, which does
 * the loading. The getters then expose those lists and look up a description by race ID or by
 * position.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.event_.description;
using System.Collections.Generic;
using System.Text;

namespace sydaro.gamedata {
    public class MultiplayerEventsDescriptionComponent : cynovik.componentsold.Component
    {
        /// <summary>
        /// Kept in step with m_RaceDescriptions and m_RaceIDs because LoadData appends to all three
        /// in one pass, so index i names the same event in each list.
        /// </summary>
        private List<Actor> m_RaceDescriptionActors = new global::System.Collections.Generic.List<Actor>();
        private List<RaceDescriptionComponent> m_RaceDescriptions = new global::System.Collections.Generic.List<RaceDescriptionComponent>();
        private List<string> m_RaceIDs = new global::System.Collections.Generic.List<String>();

        public MultiplayerEventsDescriptionComponent()
        {
        }
        public static cynovik.componentsold.ComponentType Type() {
            return MultiplayerEventsDescriptionComponent.Type_result;
        }

        public override cynovik.componentsold.ComponentType GetType() {
            return MultiplayerEventsDescriptionComponent.Type();
        }

        public static cynovik.componentsold.Component Create() {
            return new MultiplayerEventsDescriptionComponent();
        }

        /// <summary>
        /// Deserialization callback registered in Type_result; the scene deserializer also serves
        /// as the lookup handed to LoadData.
        /// </summary>
        public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer) {
            MultiplayerEventsDescriptionComponent p = component as MultiplayerEventsDescriptionComponent;

            p.LoadData(sceneDeserializer, object_);
        }

        public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_) {
            base.LoadData(lookup, object_);

            cynovik.serialization.Array eventFilenames = object_.GetArray("EventPrefabFilenames");

            // Entries are only appended and nothing is cleared first, so a second call adds to
            // what an earlier call loaded.
            for (int i = 0; i < eventFilenames.Size(); ++i)
            {
                string filename = eventFilenames.GetObject(i).GetString("Filename");
                // For a Filename of "Event_01" the path becomes
                // "/published/event/Event_01.prefabs.sb".
                string fullpath = "/published/event/" + filename + ".prefabs.sb";

                cynovik.m3g.ObjectCache m3gCache = cynovik.app.Application.GetApplication().GetM3GCache();
                Actor loadedPrefab = SceneDeserializer.DeserializePrefab(fullpath, "root", m3gCache);
                RaceDescriptionComponent loadedDesc = loadedPrefab.GetComponent<RaceDescriptionComponent>(RaceDescriptionComponent.Type());
                // The description records its source path and takes the bare filename as its race
                // ID, which GetRaceDescription(string) later compares against.
                loadedDesc.SetFilename(fullpath);
                loadedDesc.SetRaceID(filename);
                m_RaceDescriptionActors.Add(loadedPrefab);
                m_RaceDescriptions.Add(loadedDesc);
                m_RaceIDs.Add(filename);
            }
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so callers share the list with this
        /// component.
        /// </summary>
        public List<Actor> GetRaceDescriptionActors()
        {
            return m_RaceDescriptionActors;
        }

        public List<RaceDescriptionComponent> GetRaceDescriptions()
        {
            return m_RaceDescriptions;
        }

        public RaceDescriptionComponent GetRaceDescription(string raceID)
        {
            // Linear search that returns the first match, so with duplicate IDs the earliest
            // loaded one wins; an unknown ID gives null.
            foreach (RaceDescriptionComponent desc in m_RaceDescriptions)
            {
                if (desc.GetRaceID() == raceID)
                    return desc;
            }

            return null;
        }

        /// <summary>
        /// No valid protectection at the moment against invalid values for the index
        /// </summary>
        public RaceDescriptionComponent GetRaceDescription(int index)
        {
            return m_RaceDescriptions[index];
        }

        public List<string> GetRaceIDs()
        {
            return m_RaceIDs;
        }

        /// <summary>
        /// Registers the type name, Component as the parent type, and the Create and Deserialize
        /// callbacks used to build and fill instances.
        /// </summary>
        private static ComponentType Type_result = new ComponentType("MultiplayerEventsDescriptionComponent" , Component.Type() , new ComponentType.CreateCallback(Create) , new ComponentType.DeserializeCallback(Deserialize));
    }
}
