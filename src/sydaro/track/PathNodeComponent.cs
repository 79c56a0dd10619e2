/*
 * Represents one node in a track path graph. When deserialized, it resolves its parent path,
 * spline and track piece, its single next and previous nodes in the path chain, and any extra
 * branch nodes, looking each one up by path string through the scene lookup. The chain neighbours
 * and the branches are also merged into combined next and previous lists for callers that walk
 * every link. The constructor creates these lists, so LoadData must run on an instance built by
 * Create or the constructor.
 */
using System.Collections.Generic;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.track
{
	public class PathNodeComponent : Component
	{
		private PathComponent m_Path;
		private TrackPieceComponent m_TrackPiece;
		private TrackSplineComponent m_Spline;

		private PathNodeComponent m_NextNodeInPath;
		private PathNodeComponent m_PreviousNodeInPath;
		private List<PathNodeComponent> m_OtherNextNodes;
		private List<PathNodeComponent> m_OtherPreviousNodes;

		/// <summary>
		/// In the combined lists, the in-path neighbour comes first when it was found, followed by
		/// the other nodes in array order.
		/// </summary>
		private List<PathNodeComponent> m_NextNodes;
		private List<PathNodeComponent> m_PreviousNodes;

		#region cynovik.componentsold.Component members
		public new static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return result;
		}
		#endregion

        #region Deserialization
        public new static Component Create()
        {
            return new PathNodeComponent();
        }
        public new static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            PathNodeComponent pathComponent = component as PathNodeComponent;
            pathComponent.LoadData(sceneDeserializer, object_);
        }
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            // Load the Parent path
            Object parentPathObj = object_.GetObject("ParentPath");
            // The as-cast leaves m_Path null if the component found is not a PathComponent.
            m_Path = lookup.FindComponent(parentPathObj.GetString("path"), PathComponent.Type()) as PathComponent;

            // Load the Parent spline
            Object parentSplineObj = object_.GetObject("ParentSpline");
            m_Spline = lookup.FindComponent(parentSplineObj.GetString("path"), TrackSplineComponent.Type()) as TrackSplineComponent;

            // Load the Parent track piece
            Object parentTpObj = object_.GetObject("ParentTrackPiece");
            m_TrackPiece = lookup.FindComponent(parentTpObj.GetString("path"), TrackPieceComponent.Type()) as TrackPieceComponent;

            // Load the Next path node in the chain
            Object nextInChainObj = object_.GetObject("NextPathNodeInPath");
            m_NextNodeInPath = lookup.FindComponent(nextInChainObj.GetString("path"), Type()) as PathNodeComponent;
            // Only a resolved neighbour is added, so the end of a chain contributes nothing to
            // m_NextNodes.
            if (m_NextNodeInPath != null)
                m_NextNodes.Add(m_NextNodeInPath);

            // Load the Previous path node in the chain
            Object previousInChainObj = object_.GetObject("PreviousPathNodeInPath");
            m_PreviousNodeInPath = lookup.FindComponent(previousInChainObj.GetString("path"), Type()) as PathNodeComponent;
            if (m_PreviousNodeInPath != null)
                m_PreviousNodes.Add(m_PreviousNodeInPath);

            Array nextNodeArray = object_.GetArray("OtherNextPathNodes");
            for (int i = 0; i < nextNodeArray.Size(); ++i)
            {
                Object nextPathNodeObj = nextNodeArray.GetObject(i);
                // Branch entries are added without a null check, so a lookup that resolves to
                // nothing puts null into both the branch list and the combined list.
                PathNodeComponent nextP = lookup.FindComponent(nextPathNodeObj.GetString("path"), Type()) as PathNodeComponent;
                m_OtherNextNodes.Add(nextP);
                m_NextNodes.Add(nextP);
            }

            Array prevNodeArray = object_.GetArray("OtherPreviousPathNodes");
            for (int i = 0; i < prevNodeArray.Size(); ++i)
            {
                Object prevPathNodeObj = prevNodeArray.GetObject(i);
                PathNodeComponent prevP = lookup.FindComponent(prevPathNodeObj.GetString("path"), Type()) as PathNodeComponent;
                m_OtherPreviousNodes.Add(prevP);
                m_PreviousNodes.Add(prevP);
            }
        }
        #endregion

		/// <summary>
		/// Allocates all four lists up front, because LoadData appends to them and would fail on
		/// null lists.
		/// </summary>
		public PathNodeComponent()
        {
            m_Path = null;
            m_TrackPiece = null;
            m_Spline = null;

            m_NextNodeInPath = null;
            m_PreviousNodeInPath = null;
            m_OtherNextNodes = new List<PathNodeComponent>();
            m_OtherPreviousNodes = new List<PathNodeComponent>();

            m_PreviousNodes = new List<PathNodeComponent>();
            m_NextNodes = new List<PathNodeComponent>();
        }

		public override void Destructor()
		{
			base.Destructor();
		}

        public PathComponent GetPath()
        {
            return m_Path;
        }

        public TrackPieceComponent GetTrackPiece()
        {
            return m_TrackPiece;
        }

        public TrackSplineComponent GetSpline()
        {
            return m_Spline;
        }

        public PathNodeComponent GetNextNodeInPath()
        {
            return m_NextNodeInPath;
        }

        public PathNodeComponent GetPreviousNodeInPath()
        {
            return m_PreviousNodeInPath;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers alter this node's
        /// links.
        /// </summary>
        public List<PathNodeComponent> GetNextNodeList()
        {
            return m_NextNodes;
        }

        public List<PathNodeComponent> GetPreviousNodeList()
        {
            return m_PreviousNodes;
        }

        /// <summary>
        /// Registered with Create and Deserialize so the scene deserializer can build a node and
        /// then fill it.
        /// </summary>
        static ComponentType result = new ComponentType("PathNodeComponent", Component.Type(), Create, Deserialize);
	};
}
