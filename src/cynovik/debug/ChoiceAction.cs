/*
 * Shows the label registered for its current value, reading that value through the getter delegate
 * when one is given and otherwise from its own field. Add fills a value-to-label map and a
 * label-to-value map together, and values with no label show as "?". Triggering, saving and
 * loading do nothing.
 */
using System;
using System.Collections.Generic;

namespace cynovik.debug {

// A debug action that selects one of a number of labelled values
public class ChoiceAction<T> : IAction where T : IComparable<T>, new() {
	public delegate T ChoiceGetterFunc();
	public delegate void ChoiceSetterFunc(T value);

	T m_Value;
	ChoiceGetterFunc m_Getter;
	ChoiceSetterFunc m_Setter;
	Dictionary<T,string> m_Choices = new Dictionary<T,string>();
	Dictionary<string,T> m_ReverseChoices = new Dictionary<string,T>();

	public ChoiceAction(T value) {
		m_Value = value;
	}

	public ChoiceAction(ChoiceGetterFunc getter,ChoiceSetterFunc setter) {
		m_Getter = getter;
		m_Setter = setter;
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated value or label; a new value with a repeated label stays
	/// in the first map when the second Add throws.
	/// </summary>
	public void Add(string label,T value) {
		m_Choices.Add(value,label);
		m_ReverseChoices.Add(label,value);
	}

	public override string GetAnnotation() {
		T value = GetValue();
		return(GetLabel(value));
	}

	public override void OnAction() {
	}

	public override void Deserialize(cynovik.serialization.Object object_,string name) {
	}

	public override void Serialize(cynovik.serialization.Object object_,string name) {
	}

	string GetLabel(T value) {
		string label;
		if(!m_Choices.TryGetValue(value,out label) || label == null) {
			return("?");
		}
		return(label);
	}

	bool TryGetValue(string label,ref T value) {
		if(m_ReverseChoices.ContainsKey(label)) {
			value = m_ReverseChoices[label];
			return(true);
		}
		return(false);
	}

	/// <summary>
	/// A supplied getter takes precedence, and m_Value is then never read here.
	/// </summary>
	T GetValue() {
		if(m_Getter == null) {
			return(m_Value);
		}
		return(m_Getter());
	}

	void SetValue(T newValue) {
		if(m_Setter == null) {
			m_Value = newValue;
			return;
		}
		m_Setter(newValue);
	}

	bool SerializeLabels() {
		return(cynovik.serialization.FieldType.FromCType<T>() == cynovik.serialization.serialization.PrimitiveType.PrimitiveTypePOD);
	}

	void InterfaceSetter(T value) {
		if(m_Setter != null) {
			m_Setter(value);
			return;
		}
		m_Value = value;
	}
}

}
