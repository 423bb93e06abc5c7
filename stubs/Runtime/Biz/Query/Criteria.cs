// Stand-in for the maker's platform (VALRELIO.Runtime): query criteria.
using System;

namespace VALRELIO.Runtime.Biz.Query
{
    /// <summary>
    /// A query: the filter that entities must match. No filter matches every entity.
    /// </summary>
    public class Criteria
    {
        public Filter Filter { get; private set; }

        public Criteria SetFilter(Filter filter)
        {
            Filter = filter;
            return this;
        }

        internal bool Match(object entity)
        {
            return Filter == null || Filter.Match(entity);
        }
    }

    /// <summary>
    /// Criteria for one entity by key.
    /// </summary>
    public class KeyCriteria<T>
    {
        public T Key { get; set; }

        public static explicit operator KeyCriteria<T>(T key)
        {
            return new KeyCriteria<T> { Key = key };
        }
    }

    public enum GroupFilterType
    {
        And,
        Or
    }

    public enum MatchMode
    {
        /// <summary>The value starts with the text.</summary>
        Begin,
        /// <summary>The text stands anywhere in the value.</summary>
        Both,
        /// <summary>The text stands anywhere in the value.</summary>
        Anywhere,
        /// <summary>The value starts with the text, case ignored.</summary>
        PreIgnoreCase
    }
}
