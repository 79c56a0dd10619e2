/*
 * Abstract lookup that resolves scene components by path and ComponentType. The generic helpers
 * create a throwaway T only to learn its ComponentType, then defer to the abstract FindComponent
 * and cast the result to T.
 */
using System;

using cynovik.serialization;

namespace cynovik.componentsold
{
    public abstract class ISceneLookup
    {
        public T FindComponent<T>(serialization.Object componentReferenceObject) where T : Component, new()
        {
            // An invalid reference object returns null without doing any lookup.
            if (!componentReferenceObject.IsValid())
                return null;

            string path = componentReferenceObject.GetString("path");
            // The new instance is used only for its GetType result and is then dropped.
            T component = new T();
            return FindComponent(path, component.GetType()) as T;
        }

        public T FindComponent<T>(string path) where T : Component, new()
        {
            T component = new T();
            return FindComponent(path, component.GetType()) as T;
        }

        public abstract AssetCollection GetAssetCollection();

        public abstract Component FindComponent(string path, ComponentType type);
    }
}
