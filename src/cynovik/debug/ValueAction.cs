using System;

namespace cynovik.debug
{
	// A debug menu entry that shows a value and sets it, kept within [min, max].
	public class ValueAction<T> : IAction where T : IComparable<T>
	{
		public delegate T Getter();
		public delegate void Setter(T value);

		private Getter m_Getter;
		private Setter m_Setter;
		private T m_Min;
		private T m_Max;
		private bool m_Clamped;

		public ValueAction(Getter getter, Setter setter)
		{
			m_Getter = getter;
			m_Setter = setter;
		}

		public ValueAction(Getter getter, Setter setter, T min, T max)
			: this(getter, setter)
		{
			m_Min = min;
			m_Max = max;
			m_Clamped = true;
		}

		public T GetValue()
		{
			return m_Getter();
		}

		public void SetValue(T value)
		{
			if (m_Clamped)
			{
				if (value.CompareTo(m_Min) < 0) value = m_Min;
				if (value.CompareTo(m_Max) > 0) value = m_Max;
			}
			m_Setter(value);
		}

		public override string GetAnnotation()
		{
			return GetValue().ToString();
		}

		// A switch flips on a tap; a number keeps its value.
		public override void OnAction()
		{
			if (typeof(T) == typeof(bool))
			{
				SetValue((T)(object)!(bool)(object)GetValue());
			}
		}
	}

	// A debug menu entry that calls a function.
	public class FunctionAction : IAction
	{
		private VoidCallerFunction m_Function;

		public FunctionAction(VoidCallerFunction function)
		{
			m_Function = function;
		}

		public override string GetAnnotation()
		{
			return "";
		}

		public override void OnAction()
		{
			m_Function();
		}
	}
}
