// Stand-in for the maker's platform (VALRELIO.Runtime): the ORM's storage, held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Biz.Service
{
    /// <summary>
    /// One table per entity type, shared by every service, with keys from a per-type sequence.
    /// Rows are stored and read as copies, as a database would hand them out: a read gives a
    /// fresh object graph whose references to other entities are loaded by key.
    /// </summary>
    public static class EntityStore
    {
        class Table
        {
            public SortedDictionary<long, AbstractEntity> Rows = new SortedDictionary<long, AbstractEntity>();
            public long Sequence;
        }

        static Dictionary<Type, Table> tables = new Dictionary<Type, Table>();
        static readonly List<Action> seeds = new List<Action>();
        static readonly Dictionary<Type, PropertyInfo> keys = new Dictionary<Type, PropertyInfo>();

        /// <summary>
        /// Runs a seed now and again after each Reset.
        /// </summary>
        public static void Seed(Action seed)
        {
            seeds.Add(seed);
            seed();
        }

        /// <summary>
        /// Empties every table and sequence, then runs the seeds.
        /// </summary>
        public static void Reset()
        {
            tables.Clear();
            seeds.ForEach(seed => seed());
        }

        /// <summary>
        /// Runs work as one unit: when it throws, every table is put back as it was.
        /// </summary>
        public static void Atomic(Action work)
        {
            var saved = tables.ToDictionary(t => t.Key, t => new Table { Rows = new SortedDictionary<long, AbstractEntity>(t.Value.Rows), Sequence = t.Value.Sequence });
            try
            {
                work();
            }
            catch
            {
                tables = saved;
                throw;
            }
        }

        /// <summary>
        /// Every row of an entity type.
        /// </summary>
        public static IList GetAll(Type type)
        {
            return All(type).ToList();
        }

        public static object KeyOf(object entity)
        {
            PropertyInfo key = entity == null ? null : KeyProperty(entity.GetType());
            return key == null ? null : key.GetValue(entity, null);
        }

        public static PropertyInfo KeyProperty(Type type)
        {
            PropertyInfo key;
            if (!keys.TryGetValue(type, out key))
            {
                key = keys[type] = type.GetProperties().FirstOrDefault(p => Attribute.IsDefined(p, typeof(KeyAttribute)));
            }
            return key;
        }

        internal static long Insert(AbstractEntity entity)
        {
            Table table = TableOf(entity.GetType());
            PropertyInfo key = KeyProperty(entity.GetType());
            long id = Convert.ToInt64(key.GetValue(entity, null));
            if (id == 0)
            {
                id = table.Sequence + 1;
                key.SetValue(entity, Convert.ChangeType(id, key.PropertyType), null);
            }
            if (table.Rows.ContainsKey(id))
            {
                throw new InvalidOperationException(string.Format("{0} {1} exists already", entity.GetType().Name, id));
            }
            table.Sequence = Math.Max(table.Sequence, id);
            table.Rows[id] = Copy(entity, false);
            return id;
        }

        internal static bool Update(AbstractEntity entity)
        {
            Table table = TableOf(entity.GetType());
            long id = Convert.ToInt64(KeyOf(entity));
            if (!table.Rows.ContainsKey(id)) return false;
            table.Rows[id] = Copy(entity, false);
            return true;
        }

        internal static bool Delete(Type type, long id)
        {
            return TableOf(type).Rows.Remove(id);
        }

        internal static AbstractEntity Get(Type type, long id)
        {
            AbstractEntity row;
            return TableOf(type).Rows.TryGetValue(id, out row) ? Copy(row, true) : null;
        }

        internal static IEnumerable<AbstractEntity> All(Type type)
        {
            return TableOf(type).Rows.Values.ToList().Select(row => Copy(row, true));
        }

        static Table TableOf(Type type)
        {
            Table table;
            if (!tables.TryGetValue(type, out table))
            {
                table = tables[type] = new Table();
            }
            return table;
        }

        static AbstractEntity Copy(AbstractEntity entity, bool load)
        {
            return (AbstractEntity)Copy(entity, new Dictionary<object, object>(), load);
        }

        /// <summary>
        /// Copies entities and lists through the graph; the same object is copied once. With
        /// load set, a reference to a stored entity is replaced by a copy of the stored row.
        /// </summary>
        static object Copy(object value, Dictionary<object, object> seen, bool load)
        {
            var entity = value as AbstractEntity;
            if (entity != null && load)
            {
                object id = KeyOf(entity);
                AbstractEntity row;
                if (id != null && TableOf(entity.GetType()).Rows.TryGetValue(Convert.ToInt64(id), out row))
                {
                    value = row;
                }
            }
            object copy = null;
            if (value == null || seen.TryGetValue(value, out copy)) return copy;
            if (value is AbstractEntity)
            {
                copy = seen[value] = ((AbstractEntity)value).ShallowCopy();
                for (Type t = copy.GetType(); t != typeof(AbstractEntity); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(copy);
                        if (v is AbstractEntity || v is IList) f.SetValue(copy, Copy(v, seen, load));
                    }
                }
                return copy;
            }
            var list = value as IList;
            if (list == null) return value;
            var array = value as Array;
            IList result = array != null ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType());
            seen[value] = result;
            for (int i = 0; i < list.Count; i++)
            {
                object item = Copy(list[i], seen, load);
                if (array != null) result[i] = item;
                else result.Add(item);
            }
            return result;
        }
    }
}
