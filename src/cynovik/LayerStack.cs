/*
 * Keeps an ordered list of layers, bottom first, and drives their drawing, updating and input. An
 * optional overlay layer splits the list: Push puts layers just under it while PushOverlay puts
 * them on top, and the layer just under the overlay (or the last layer when there is none) counts
 * as top for expose and unexpose events. Every structural change sends insert or remove events to
 * the layers concerned and marks the cached active list dirty. Prepare, Draw, OnEvent and OnUpdate
 * rebuild that list on demand from just under the topmost opaque visible layer, and removed layers
 * that were in the previous active list are destroyed then.
 */
using System;
using System.Runtime.CompilerServices;
using microedition.m3g;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using System.Xml.Linq;
using cynovik.debug;
using Rectangle = cynovik.layout.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;
namespace cynovik
{
      public class LayerStack : IEventListener
      {
                  public delegate void LayerCallback(Layer l);
        public LayerStack()
        {
            // Dirty from the start so the first Prepare, Draw, OnEvent or OnUpdate builds the
            // active list.
            m_ActiveLayersDirty = true;
            DebugMenu.Add(
                "Core/Dump LayerStack",
                new VoidCallerFunction(DebugDumpLayers)
            );
        }
        /// <summary>
        /// Adds the layer at the very top, above any overlay. The previous last layer gets an
        /// unexpose event before the add and the new last layer an expose event after it.
        /// </summary>
        public void PushOverlay(Layer layer)
        {
            Unexpose();
            m_Layers.Add(layer);
            layer.m_LayerStack = this;
            layer.SetOrientation(m_Orientation);
            layer.OnEvent(new LayerInsertEvent());
            // Only the first overlay pushed becomes the boundary; while it stays in the list,
            // later overlays stack above it and Push keeps inserting under the first one.
            if (GetOverlayIterator() == null)
            {
                m_Overlay = layer;
            }
            Expose();
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Adds a normal layer directly under the overlay when one is still in the list, otherwise
        /// on top. Example: with [A, B, O] and O the overlay, Push(C) gives [A, B, C, O].
        /// </summary>
        public void Push(Layer layer)
        {
            // Unexpose and Expose both target the last list element, which is the overlay or a
            // layer above it whenever an overlay exists.
            Unexpose();
            Layer iter = GetOverlayIterator();
            if (iter == null)
            {
                m_Layers.Add(layer);
            }
            else {
                m_Layers.Insert(m_Layers.IndexOf(iter), layer);
            }
            layer.m_LayerStack = this;
            layer.SetOrientation(m_Orientation);
            layer.OnEvent(new LayerInsertEvent());
            Expose();
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Puts layer at the position reference held. reference must be in the stack, since
        /// otherwise IndexOf returns -1 and List.Insert throws.
        /// </summary>
        public void Replace(Layer reference, Layer layer)
        {
            // Replacing a layer with itself is a no-op, and returning early also avoids sending it
            // remove and insert events.
            if (reference == layer)
            {
                return;
            }
            // Get old position
            UnexposeIfTop(reference);
            // The old layer is told of its removal and unlinked before the swap, so Contains
            // reports false for it afterwards.
            reference.OnEvent(new LayerRemoveEvent());
            reference.m_LayerStack = null;
            int pos = m_Layers.IndexOf(reference);
            // Insert new
            m_Layers.Insert(pos, layer);
            // Remove old ( can't use pos, due to the insert)
            m_Layers.Remove(reference);
            layer.m_LayerStack = this;
            layer.SetOrientation(m_Orientation);
            layer.OnEvent(new LayerInsertEvent());
            // The new layer takes the same index, so it is exposed when reference had been in the
            // top slot.
            ExposeIfTop(layer);
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Puts layer directly above reference. If reference was top it loses that place, so it is
        /// unexposed and the new layer exposed. Example: [A, B] with C inserted above B gives [A,
        /// B, C]; B gets unexpose and C expose.
        /// </summary>
        public void InsertAbove(Layer reference, Layer layer)
        {
            // pos is read before anything changes; when reference is absent it is -1, so pos++
            // yields 0 and the layer goes to the bottom.
            int pos = m_Layers.IndexOf(reference);
            UnexposeIfTop(reference);
            pos++;
            m_Layers.Insert(pos, layer);
            layer.m_LayerStack = this;
            layer.SetOrientation(m_Orientation);
            layer.OnEvent(new LayerInsertEvent());
            ExposeIfTop(layer);
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Inserting at reference's index shifts reference up by one, leaving the new layer
        /// directly beneath it; no expose or unexpose events are sent here.
        /// </summary>
        public void InsertBelow(Layer reference, Layer layer)
        {
            int pos = m_Layers.IndexOf(reference);
            m_Layers.Insert(pos, layer);
            layer.m_LayerStack = this;
            layer.SetOrientation(m_Orientation);
            layer.OnEvent(new LayerInsertEvent());
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// If the removed layer had been top, the layer now last in the list is exposed. The layer
        /// is not destroyed here; that waits for the next active-list rebuild.
        /// </summary>
        public void Remove(Layer layer)
        {
            // Must run before the removal, while the layer's index still shows whether it is top.
            bool exposed = UnexposeIfTop(layer);
            layer.OnEvent(new LayerRemoveEvent());
            layer.m_LayerStack = null;
            m_Layers.Remove(layer);
            if (exposed)
            {
                Expose();
            }
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Removes every layer below the overlay and keeps the overlay and anything above it; with
        /// no overlay the list is emptied. Each removed layer gets a remove event and loses its
        /// stack link.
        /// </summary>
        public void Clear()
        {
            Unexpose();
            LayerRemoveEvent revt = new LayerRemoveEvent();
            // NOTE: Using an iterator on a list that is being 
            // modified is dangerous.
            Layer iter = GetOverlayIterator();
            // end is the overlay's index, so the loop visits only layers beneath it, from just
            // under the overlay down to the bottom. Example: [A, B, O, X] gives end 2, visiting B
            // then A, and RemoveRange(0, 2) leaves [O, X].
            int end = (iter != null) ? m_Layers.IndexOf(iter) : m_Layers.Count;
            for (int i = end - 1; i >= 0; i--) {
                Layer l = m_Layers[i];
                if (l == iter)
                {
                    break;
                }
                l.OnEvent(revt);
                l.m_LayerStack = null;
            }
            if (iter != null)
            {
                int pos = m_Layers.IndexOf(iter);
                // pos is 0 when the overlay is already the bottom layer, so there is nothing to
                // remove.
                if (pos > 0)
                {
                    m_Layers.RemoveRange(0, pos);
                }
            }
            else
            {
                m_Layers.Clear();
            }
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Relies on the back-reference that the insert methods set and that Remove, Replace and
        /// Clear reset to null.
        /// </summary>
        public bool Contains(Layer layer)
        {
            return layer.GetLayerStack() == this;
        }
        /// <summary>
        /// Calls OnPrepare on each active layer from bottom to top, whether visible or not.
        /// </summary>
        public void Prepare()
        {
            UpdateActiveLayers();
            foreach (Layer l in m_ActiveLayers)
            {
                l.OnPrepare();
            }
        }
        /// <summary>
        /// Iterates over a copy so func may add or remove layers without breaking the enumeration;
        /// layers added during the walk are not visited.
        /// </summary>
        public void ForEach(LayerCallback func)
        {
            List<Layer> duplicate = new List<Layer>(m_Layers);
            foreach (Layer l in duplicate)
            {
                func(l);
            }
        }
        public void ForEachVisible(LayerCallback func)
        {
            List<Layer> duplicate = new List<Layer>(m_Layers);
            foreach (Layer l in duplicate)
            {
                if (l.IsVisible())
                {
                    func(l);
                }
            }
        }
        /// <summary>
        /// Draws visible active layers from bottom to top, so higher layers paint over lower ones;
        /// layers outside the active list are not drawn.
        /// </summary>
        public void Draw(microedition.m3g.Renderer renderer)
        {
            UpdateActiveLayers();
	        foreach (Layer i in m_ActiveLayers)
	        {
		        if (i.IsVisible())
                {
			        i.OnDraw(renderer);
                }
	        }
        }
        /// <summary>
        /// Offers the back key to active layers from the top down. The first layer that reports it
        /// handled ends the search, and an opaque layer that receives events but does not handle it
        /// stops it reaching layers below. It uses the active list as last built and does not
        /// rebuild it.
        /// </summary>
        public void OnHardBackKeyEvent()
        {
            List<Layer> temp = new List<Layer>(m_ActiveLayers);
            temp.Reverse();
	        foreach (Layer i in temp)
	        {
		        if (i.ReceivesEvents())
		        {
                    bool handled = i.OnHardBackKeyEvent();
			        if (handled)
			        {
                        return;
			        }
			        if (i.IsOpaque())
			        {
                        break;
			        }
		        }
	        }
        }
        /// <summary>
        /// Same top-down dispatch for general events, returning true when some layer handled it.
        /// Layers whose ReceivesEvents is false are skipped even when opaque, so they block nothing
        /// beneath them.
        /// </summary>
        public bool OnEvent(Event event_)
        {
            UpdateActiveLayers();
            List<Layer> temp = new List<Layer>(m_ActiveLayers);
            temp.Reverse();
	        foreach (Layer i in temp)
	        {
		        if (i.ReceivesEvents())
		        {
			        bool handled = i.OnEvent(event_);
			        if (handled)
			        {
				        return true;
			        }
			        if (i.IsOpaque())
			        {
				        break;
			        }
		        }
	        }
	        return false;
        }
        /// <summary>
        /// Updates visible active layers from the top down. A layer returning true from OnUpdate,
        /// or any opaque visible layer, ends the pass; hidden layers are skipped and block nothing.
        /// </summary>
        public virtual void OnUpdate(Timestep timestep)
        {
            UpdateActiveLayers();
	        for (int i = m_ActiveLayers.Count - 1; i >= 0; i--)
	        {
		        Layer l = m_ActiveLayers[i];
                if (l.IsVisible())
		        {
			        if (l.OnUpdate(timestep))
                    {
				        break;
                    }
                    if (l.IsOpaque())
			        {
				        return;
			        }
		        }
	        }
        }
        /// <summary>
        /// Stored so layers added later receive it in their insert path, and passed now to every
        /// current layer.
        /// </summary>
        public void SetOrientation(Orientation orientation)
        {
            m_Orientation = orientation;
            foreach (Layer x in m_Layers)
            {
                x.SetOrientation(orientation);
            }
        }
        Orientation GetOrientation()
        {
            return m_Orientation;
        }
        internal static bool IsOpaqueAndVisible(Layer layer)
        {
            return layer.IsOpaque() && layer.IsVisible();
        }
        /// <summary>
        /// Rebuilds m_ActiveLayers only when dirty. It finds the topmost layer that is both opaque
        /// and visible and keeps everything from one position below it to the top; with no such
        /// layer every layer is active. Example: [A, B, C, D] with C opaque and visible gives index
        /// 2, stepped back to 1, so the active list is [B, C, D].
        /// </summary>
        void UpdateActiveLayers()
        {
            if (m_ActiveLayersDirty)
            {
                // Create a duplicate array up front
                List<Layer> duplicate = new List<Layer>(m_Layers);
                duplicate.Reverse();

                // Find the first layer down the stack that is opaque
                // and visible
                Layer opaque = null;
                foreach (Layer layer in duplicate)
                {
                    if (IsOpaqueAndVisible(layer))
                    {
                        opaque = layer;
                        break;
                    }
                }
                int opaqueI = 0;
                if (opaque != null)
                {
                    opaqueI = m_Layers.IndexOf(opaque);
                    // When the opaque layer is at index 0 there is nothing below it, so the start
                    // stays 0.
                    if (opaqueI > 0)
                    {
                        opaqueI--;
                    }
                }
                List<Layer> store = new List<Layer>();
                for (int i = opaqueI; i < m_Layers.Count; i++)
                {
                    store.Add(m_Layers[i]);
                }
                // Only destroy layers that have been removed since
                // the last update
                foreach (Layer layer in m_ActiveLayers)
                {
                    // Destructor runs only for layers that were active in the previous build and
                    // are no longer in the stack, so removal is followed by destruction on the
                    // next rebuild.
                    if (!m_Layers.Contains(layer))
                    {
                        layer.Destructor();
                    }
                }
                m_ActiveLayers.Clear();
                m_ActiveLayers = store;
                m_ActiveLayersDirty = false;
            }
        }
        /// <summary>
        /// Needed after a layer changes its opacity or visibility, since nothing in this class
        /// marks the active list dirty for that.
        /// </summary>
        public void Refresh()
        {
            m_ActiveLayersDirty = true;
        }
        /// <summary>
        /// Returns the overlay only while it is still in the list; once it is gone this returns
        /// null and Push goes back to adding on top.
        /// </summary>
        Layer GetOverlayIterator()
        {
            if (m_Overlay != null)
            {
                // Make sure that our overlay is still in existance and
                // return that
                if (!m_Layers.Contains(m_Overlay))
                {
                    return null;
                }
                return m_Overlay;
            }
            return null;
        }
        void Expose()
        {
            if (m_Layers.Count > 0)
            {
                Layer last = m_Layers[m_Layers.Count - 1];
                last.OnEvent(new LayerExposeEvent());
            }
        }
        void Unexpose()
        {
            if (m_Layers.Count > 0)
            {
                Layer last = m_Layers[m_Layers.Count - 1];
                last.OnEvent(new LayerUnexposeEvent());
            }
        }
        /// <summary>
        /// Sends an expose event if layer is in the top slot and reports whether it did. The top
        /// slot is the index just under the overlay, or the last index when there is no overlay.
        /// Example: in [A, B, O] with O the overlay, B at index 1 equals 2 - 1 and counts as top.
        /// </summary>
        bool ExposeIfTop(Layer layer)
        {
            Layer it = GetOverlayIterator();
            if (it != null)
            {
                int oitp = m_Layers.IndexOf(it);
                int nitp = m_Layers.IndexOf(layer);
                if (nitp == (oitp - 1))
                {
                    layer.OnEvent(new LayerExposeEvent());
                    return true;
                }
            }
            else
            {
                int nitp = m_Layers.IndexOf(layer);
                if ((nitp != -1) &&
                    (nitp == (m_Layers.Count - 1)))
                {
                    layer.OnEvent(new LayerExposeEvent());
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirror of ExposeIfTop with an unexpose event; its return value tells Remove whether a
        /// new top must be exposed.
        /// </summary>
        bool UnexposeIfTop(Layer layer)
        {
            Layer it = GetOverlayIterator();
            if (it != null)
            {
                int oitp = m_Layers.IndexOf(it);
                int nitp = m_Layers.IndexOf(layer);
                if (nitp == (oitp - 1))
                {
                    layer.OnEvent(new LayerUnexposeEvent());
                    return true;
                }
            }
            else
            {
                int nitp = m_Layers.IndexOf(layer);
                if ((nitp != -1) &&
                    (nitp == (m_Layers.Count - 1)))
                {
                    layer.OnEvent(new LayerUnexposeEvent());
                    return true;
                }
            }
            return false;
        }
        public void DebugDumpLayers()
        {
            Layer it = GetOverlayIterator();
            foreach (Layer l in m_Layers)
            {
            }
        }
        /// <summary>
        /// Index 0 is the bottom layer and the last element is the top.
        /// </summary>
        List<Layer> m_Layers = new List<Layer>();
        /// <summary>
        /// Cached bottom-to-top slice of m_Layers used by Prepare, Draw, OnEvent, OnUpdate and
        /// OnHardBackKeyEvent.
        /// </summary>
        List<Layer> m_ActiveLayers = new List<Layer>();
        /// <summary>
        /// Set by every structural change and by Refresh, cleared only by a rebuild.
        /// </summary>
        bool m_ActiveLayersDirty;
        /// <summary>
        /// First overlay pushed; it acts as the boundary only while still in m_Layers.
        /// </summary>
        Layer m_Overlay;
        Orientation m_Orientation;
      }
}
