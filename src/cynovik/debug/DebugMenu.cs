/*
 * Registers named entries in the shared ActionList through static entry points. Values become
 * ValueAction objects built from getter and setter closures, calls become FunctionAction objects,
 * and empty folders become NodeAction objects. BasicMenuSorter orders entries for display,
 * optionally putting folders before actions and then comparing by name. The sorters class holds
 * one shared instance for each of its four option combinations.
 */
using System;
using System.Collections.Generic;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.debug
{
	static class sorters
	{
		public static BasicMenuSorter SortByNameWithFoldersBeforeActions	= new BasicMenuSorter( true, true );
		public static BasicMenuSorter SortByName							= new BasicMenuSorter( true, false );
		public static BasicMenuSorter SortFoldersBeforeActions				= new BasicMenuSorter( false, true );
		public static BasicMenuSorter Unsorted								= new BasicMenuSorter( false, false );
	}

	public class DebugMenu
	{
		/// <summary>
		/// Overloads that take a plain value copy it into a local that the closures capture. The
		/// menu then reads and writes its own copy, and the caller's variable never sees the
		/// change.
		/// </summary>
		public static void Add(string name, bool booleanValue)
		{
			bool value = booleanValue;
			Add(name, new ValueAction<bool>(() => value, v => value = v));
		}

		public static void Add(string name, BoolGetterFunction getter, BoolSetterFunction setter)
		{
			Add(name, new ValueAction<bool>(() => getter(), v => setter(v)));
		}

		public static void Add(string name, FloatGetterFunction getter, FloatSetterFunction setter, float min, float max)
		{
			Add(name, new ValueAction<float>(() => getter(), v => setter(v), min, max));
		}

		public static void Add(string name, IntGetterFunction getter, IntSetterFunction setter, int min, int max)
		{
			Add(name, new ValueAction<int>(() => getter(), v => setter(v), min, max));
		}

		public static void Add(string name, float floatValue, float min, float max)
		{
			float value = floatValue;
			Add(name, new ValueAction<float>(() => value, v => value = v, min, max));
		}

		public static void Add(string name, float floatValue)
		{
			float value = floatValue;
			Add(name, new ValueAction<float>(() => value, v => value = v));
		}
		
		public static void Add(string name, int intValue, int min, int max)
		{
			int value = intValue;
			Add(name, new ValueAction<int>(() => value, v => value = v, min, max));
		}

		public static void Add(string name, VoidCallerFunction function)
		{
			Add(name, new FunctionAction(function));
		}

		public static void AddEmpty(string name)
		{
			Add(name, new NodeAction());
		}

		/// <summary>
		/// n, like the rating event in the next overload, is captured when the entry is added and
		/// passed to the function each time the entry runs.
		/// </summary>
		public static void Add(string name, AddFunction function, uint n)
		{
			Add(name, new FunctionAction(() => function(n)));
		}

		public static void Add(string name, CompleteEventFunction function, sydaro.event_.Rating.Rating e)
		{
			Add(name, new FunctionAction(() => function(e)));
		}

		/// <summary>
		/// Every Add overload ends here, keying the action by name in the single ActionList
		/// returned by GetActionList.
		/// </summary>
		public static void Add(string name, IAction action)
		{
			ActionList.GetActionList().Add(name, action);
		}

		public static void Remove(string name)
		{
			ActionList.GetActionList().Remove(name);
		}

		public static void Load(string node)
		{
			ActionList.GetActionList().Load(node);
		}

		public static void SetActivationRegion(Rectangle rect){}

		public static void AddAutosaveItem(string name){}

		public static bool IsWhitelisted(string name)
		{
			return true;
		}
	}

	public class BasicMenuSorter : IComparer<NamedAction>
	{
		private bool m_SortByName;
		private bool m_SortFoldersBeforeActions;

		public BasicMenuSorter() : this(true, true){}
		public BasicMenuSorter(bool sortByName) : this(sortByName, true){}
		public BasicMenuSorter(bool sortByName, bool sortFoldersBeforeActions)
		{
			m_SortByName = sortByName;
			m_SortFoldersBeforeActions = sortFoldersBeforeActions;
		}

		/// <summary>
		/// Bind exposes Call as a Sorter delegate, which sorts the given list in place using this
		/// comparer.
		/// </summary>
		public Sorter Bind() { return new Sorter(this.Call); }
		public void Call(List<NamedAction> items){ items.Sort(this); }
        /// <summary>
        /// Entries whose action is not Actionable count as folders. With both options on, actions
        /// apple and folders Zoo and beta sort as beta, Zoo, apple, since names compare ignoring
        /// case. With both options off every pair compares equal, and List.Sort is not stable, so
        /// the order may still change.
        /// </summary>
        public int Compare(NamedAction a, NamedAction b) 
        {
			if( m_SortFoldersBeforeActions )
			{
				bool alsoAFolder = !a.action.Actionable();
				bool bAlsoAFolder = !b.action.Actionable();

				if( alsoAFolder && !bAlsoAFolder ) return -1;
				else if( !alsoAFolder && bAlsoAFolder ) return 1;
			}

			if( m_SortByName )
			{
				return String.Compare(a.name, b.name, StringComparison.OrdinalIgnoreCase);
			}
            return 0;
        }
	}
}
