using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace CMS.Core.DAL
{
    /// <summary>
    /// Typed list of entities; a column is named by a value of the entity's column enum, which
    /// carries the property's name.
    /// </summary>
    public abstract class EntityCollection<T, TCollection> : CollectionBase
        where TCollection : EntityCollection<T, TCollection>, new()
    {
        public T this[int index]
        {
            get { return (T)List[index]; }
        }

        public int Add(T item)
        {
            return List.Add(item);
        }

        /// <summary>The first item whose column equals value, or null.</summary>
        public T Find(Enum column, object value)
        {
            foreach (T item in List)
                if (Equals(ValueOf(item, column), value))
                    return item;
            return default(T);
        }

        public TCollection FindAll(Enum column, object value)
        {
            TCollection found = new TCollection();
            foreach (T item in List)
                if (Equals(ValueOf(item, column), value))
                    found.Add(item);
            return found;
        }

        public void Sort(Enum column, ListSortDirection direction)
        {
            int sign = direction == ListSortDirection.Ascending ? 1 : -1;
            InnerList.Sort(Comparer<object>.Create((a, b) => sign * Comparer.Default.Compare(ValueOf((T)a, column), ValueOf((T)b, column))));
        }

        private static object ValueOf(T item, Enum column)
        {
            return typeof(T).GetProperty(column.ToString()).GetValue(item, null);
        }
    }
}
