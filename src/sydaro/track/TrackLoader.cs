using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;

namespace sydaro.track
{
	/// <summary>
	/// Subclasses turn a deserialized scene into a Result that describes the track found in it.
	/// </summary>
	public abstract class TrackLoader
	{
		// What a track load hands back to the event: the scene and the track parts found in it
		public class Result
		{
			/// <summary>
			/// The lists are stored as given, not copied, so changes the caller makes to them later
			/// show through the getters.
			/// </summary>
			public Result(Scene scene, TrackComponent trackComponent, TrackPieceComponent startTrackPieceComponent,
			              List<CheckLineComponent> checkLineComponents, List<CheckLineListComponent> checkLineListComponents)
			{
				m_Scene = scene;
				m_TrackComponent = trackComponent;
				m_StartTrackPieceComponent = startTrackPieceComponent;
				m_CheckLineComponents = checkLineComponents;
				m_CheckLineListComponents = checkLineListComponents;
			}

			public Scene GetScene() { return m_Scene; }
			public TrackComponent GetTrackComponent() { return m_TrackComponent; }
			public TrackPieceComponent GetStartTrackPieceComponent() { return m_StartTrackPieceComponent; }
			public List<CheckLineComponent> GetCheckLineComponentCollection() { return m_CheckLineComponents; }
			public List<CheckLineListComponent> GetCheckLineListComponentCollection() { return m_CheckLineListComponents; }

			private Scene m_Scene;
			private TrackComponent m_TrackComponent;
			private TrackPieceComponent m_StartTrackPieceComponent;
			private List<CheckLineComponent> m_CheckLineComponents;
			private List<CheckLineListComponent> m_CheckLineListComponents;
		}

		public abstract Result Load(SceneDeserializer sceneDeserializer, Task task, float stateInc);
	}
}
