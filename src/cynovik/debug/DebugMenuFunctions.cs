using System.Collections.Generic;

namespace cynovik.debug
{
	public delegate void VoidCallerFunction();
	public delegate bool BoolGetterFunction();
	public delegate void BoolSetterFunction(bool value);
	public delegate float FloatGetterFunction();
	public delegate void FloatSetterFunction(float value);
	public delegate int IntGetterFunction();
	public delegate void IntSetterFunction(int value);
	public delegate void AddFunction(uint n);
	public delegate void CompleteEventFunction(sydaro.event_.Rating.Rating rating);

	// Orders the entries of a debug menu folder.
	public delegate void Sorter(List<NamedAction> items);

	// A debug menu entry under its path.
	public struct NamedAction
	{
		public string name;
		public IAction action;
	}
}
