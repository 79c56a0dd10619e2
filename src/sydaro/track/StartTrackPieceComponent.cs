/*
 * Component with no data or behaviour of its own, registered under the name
 * StartTrackPieceComponent so a scene actor can carry it; deserialization reads nothing.
 */
using System;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.track
{
	public class StartTrackPieceComponent: Component
	{
		public static ComponentType Type()
		{
			return result;
		}
		
		public static Component Create()
		{
			return new StartTrackPieceComponent();
		}
		
		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
		}
		
		public override ComponentType GetType()
		{
			return result;
		}
		
		/// <summary>
		/// Registers the type with Component as its parent and binds the Create and Deserialize
		/// callbacks.
		/// </summary>
		private static ComponentType result = new ComponentType("StartTrackPieceComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

	}
}
