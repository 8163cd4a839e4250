using System.Collections.Generic;

namespace BetterLists.Lists
{
    /// <summary>
    /// A list that grows when an index past its end is set, so components can be bound into it by
    /// @ref at their position.
    /// </summary>
    public class BlazorList<T> : List<T>
    {
        public new T this[int index]
        {
            get { return base[index]; }
            set
            {
                while (Count <= index) { Add(default); }
                base[index] = value;
            }
        }
    }
}
