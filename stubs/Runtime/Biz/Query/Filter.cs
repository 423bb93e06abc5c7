// Stand-in for the maker's platform (VALRELIO.Runtime): filters evaluated in memory.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Biz.Query
{
    /// <summary>
    /// A condition on an entity. Names are property paths: "Resource_ResourceId" or
    /// "Resource.ResourceId" reads Resource.ResourceId, and an entity compared with a value
    /// stands for its key. The type arguments name the ORM's column type and are not needed here.
    /// </summary>
    public abstract class Filter
    {
        public abstract bool Match(object entity);

        public static Filter Equal(string name, object value, string type = null)
        {
            return new PropertyFilter(name, v => Same(v, value));
        }

        public static Filter Like(string name, string value)
        {
            return Like(name, value, null, MatchMode.Anywhere);
        }

        public static Filter Like(string name, string value, MatchMode mode)
        {
            return Like(name, value, null, mode);
        }

        public static Filter Like(string name, string value, string type, MatchMode mode)
        {
            string text = value ?? string.Empty;
            return new PropertyFilter(name, v =>
            {
                if (v == null) return false;
                string s = v.ToString();
                switch (mode)
                {
                    case MatchMode.Begin: return s.StartsWith(text, StringComparison.Ordinal);
                    case MatchMode.PreIgnoreCase: return s.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                    default: return s.Contains(text);
                }
            });
        }

        public static Filter In(string name, IEnumerable values)
        {
            return new PropertyFilter(name, v => values.Cast<object>().Any(x => Same(v, x)));
        }

        public static Filter IsNotNull(string name, string type)
        {
            return new PropertyFilter(name, v => v != null);
        }

        public static GroupFilter Group(GroupFilterType type, params Filter[] filters)
        {
            return new GroupFilter(type, filters);
        }

        public static Filter operator &(Filter left, Filter right)
        {
            return Group(GroupFilterType.And, left, right);
        }

        public static Filter operator |(Filter left, Filter right)
        {
            return Group(GroupFilterType.Or, left, right);
        }

        /// <summary>
        /// Reads a property path from an entity; a null on the way gives null.
        /// </summary>
        internal static object Read(object target, string path)
        {
            if (target == null) return null;
            PropertyInfo p = target.GetType().GetProperty(path);
            int split = path.IndexOfAny(new[] { '.', '_' });
            if (p == null && split > 0)
            {
                p = target.GetType().GetProperty(path.Substring(0, split));
                if (p != null) return Read(p.GetValue(target, null), path.Substring(split + 1));
            }
            if (p == null) throw new ArgumentException(string.Format("{0} has no property {1}", target.GetType().Name, path));
            return p.GetValue(target, null);
        }

        static bool Same(object a, object b)
        {
            a = Plain(a);
            b = Plain(b);
            if (a == null || b == null) return a == b;
            return a.Equals(b) || Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        static object Plain(object value)
        {
            if (value is AbstractEntity) return EntityStore.KeyOf(value);
            if (value is Enum) return Convert.ToInt64(value);
            return value;
        }

        class PropertyFilter : Filter
        {
            readonly string name;
            readonly Func<object, bool> test;

            public PropertyFilter(string name, Func<object, bool> test)
            {
                this.name = name;
                this.test = test;
            }

            public override bool Match(object entity)
            {
                return test(Read(entity, name));
            }
        }
    }

    /// <summary>
    /// Filters joined by And (an empty group matches all) or Or (an empty group matches none).
    /// </summary>
    public class GroupFilter : Filter
    {
        readonly GroupFilterType type;
        readonly Filter[] filters;

        public GroupFilter(GroupFilterType type, Filter[] filters)
        {
            this.type = type;
            this.filters = filters;
        }

        public override bool Match(object entity)
        {
            return type == GroupFilterType.And ? filters.All(f => f.Match(entity)) : filters.Any(f => f.Match(entity));
        }
    }
}
