/*
 * Component that stores a vehicle's control inputs as one float per InputType in a fixed array. It
 * is registered as a component type with a factory and an empty deserializer, so every instance
 * starts with all inputs at zero.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using Vectormath.Aos;
using sydaro.debug;

namespace sydaro.car
{
	/**
	 * Class encapsulates input state for a vehicle
	 */
	public class VehicleInputStateComponent : Component
	{

		/// <summary>
		/// Each value before InputCount is an array index; InputCount only sizes the array and is
		/// not itself a valid input.
		/// </summary>
		public enum InputType
		{
			Throttle = 0,
			Brake,
			Handbrake,
			Reverse,
			SteeringAngle,
			DriftWeight,
			InputCount
		}

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return Type();
		}

		public static Component Create()
		{
			return new VehicleInputStateComponent();
		}

		public VehicleInputStateComponent() : base()
		{
			// The array's field initializer runs before this body, so the array already exists
			// when it is cleared.
			ResetInput();
		}

		private static ComponentType result = new ComponentType(
								"VehicleInputStateComponent",
								Component.Type(),
								Create,
								Deserialize
								);
	
		/**
		 * Stores state for all inputs on vehicle
		 */
		private float[] m_InputMap = new float[(int)InputType.InputCount];

		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{		
		}

		public float GetInput(InputType inputName)
		{
		    return m_InputMap[(int)inputName];
		}

		public void SetInput(InputType inputName, float value)
		{
		    m_InputMap[(int)inputName] = value;
		}
	
		/**
		 * Reset all inputs to zero
		 */
		public void ResetInput()
		{
		    for (int i = 0; i < (int)InputType.InputCount; i++)
		    {
				m_InputMap[i] = 0.0f;
		    }
		}

	}//VehicleInputStateComponent

}//namespace
