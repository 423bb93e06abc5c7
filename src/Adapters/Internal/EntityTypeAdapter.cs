/*
 * Serves the rows of one entity type, found by its full name, as paged lists, picked lists and
 * tree levels. The constructor resolves the key, display-name and optional parent properties once
 * by reflection. Every query then reloads the whole list through GetDataList and maps each row to
 * a key and a name with Item, so paging, filtering and tree building all run in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Adapters.Internal
{
    /// <summary>
    /// Reads the rows of one entity type from the store. A row's display name is its first
    /// string property whose name ends with "Name"; rows whose parent is empty or 0 are roots.
    /// </summary>
    public class EntityTypeAdapter : IEntityAdapter, IMetaInfoAble
    {
        readonly Type type;
        readonly PropertyInfo key;
        readonly PropertyInfo name;
        readonly PropertyInfo parent;

        EntityTypeAdapter(Type type, string parentField)
        {
            this.type = type;
            key = EntityStore.KeyProperty(type);
            // The display name is the first string property ending in "Name" that GetProperties
            // returns, else the key; e.g. properties Id (long), Code and DeptName give DeptName.
            name = type.GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string) && p.Name.EndsWith("Name")) ?? key;
            // Without a parent field, or when the type has no property of that name, parent stays
            // null and the rows are treated as flat.
            parent = parentField == null ? null : type.GetProperty(parentField);
        }

        /// <summary>
        /// The adapter of the entity type typeName, or null when there is none.
        /// </summary>
        public static EntityTypeAdapter Of(string typeName, string parentField)
        {
            // Looks in each loaded non-dynamic assembly and takes the first type of that name that
            // the store gives a key property for; an empty name finds nothing.
            Type type = string.IsNullOrEmpty(typeName) ? null : AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic).Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null && EntityStore.KeyProperty(t) != null);
            return type == null ? null : new EntityTypeAdapter(type, parentField);
        }

        public IGTPPropertyInfoCollection GetMetaInfo()
        {
            var info = new VALRELIOEntityPropertyInfoCollection { Name = type.FullName };
            info.AddRange(type.GetProperties().Select(p => new VALRELIOEntityPropertyInfo { Name = p.Name, TypeName = p.PropertyType.Name, IsKey = p.Name == key.Name }));
            return info;
        }

        public AuthMetaData GetAuthMetaData()
        {
            return new AuthMetaData { TypeName = type.FullName, KeyName = key.Name, NameField = name.Name };
        }

        public IList GetDataList()
        {
            return EntityStore.GetAll(type);
        }

        public GeneralDataPageInfo GetPagedList(int pageSize, int pageIndex, string condition)
        {
            // Filtering is a case-sensitive substring match on the display name over all rows,
            // done before paging; a null or empty condition keeps every row.
            var page = new PagedList<IAuthResEntity>(Items().Where(i => string.IsNullOrEmpty(condition) || i.Name.Contains(condition)), pageSize, pageIndex);
            return new GeneralDataPageInfo { TotalCount = page.TotalCount, PageCount = page.PageCount, PageIndex = page.PageIndex, Data = page.Entities };
        }

        public IEnumerable<IAuthResEntity> GetSelectedDataList(string filter)
        {
            // Only "$ids:" filters select rows: "$ids:3,7" keeps the rows keyed "3" and "7"; keys
            // are matched exactly, so "$ids:3, 7" misses " 7".
            string[] ids = filter != null && filter.StartsWith("$ids:") ? filter.Substring(5).Split(',') : new string[0];
            return Items().Where(i => ids.Contains(i.Key)).ToList();
        }

        public IEnumerable<TreeNodeItem> GetRoot()
        {
            // A null parent value converts to an empty string, so it also marks a root.
            return Nodes(row => parent == null || Parent(row) == string.Empty || Parent(row) == "0");
        }

        public IEnumerable<TreeNodeItem> GetChildren(string pid)
        {
            return parent == null ? new List<TreeNodeItem>() : Nodes(row => Parent(row) == pid);
        }

        IEnumerable<IAuthResEntity> Items()
        {
            return GetDataList().Cast<object>().Select(Item);
        }

        IAuthResEntity Item(object row)
        {
            return new AuthResEntity { Key = Convert.ToString(key.GetValue(row, null)), Name = Convert.ToString(name.GetValue(row, null)) };
        }

        string Parent(object row)
        {
            return Convert.ToString(parent.GetValue(row, null));
        }

        List<TreeNodeItem> Nodes(Func<object, bool> where)
        {
            // One snapshot serves both the filter and the leaf test, which scans every row for a
            // child of each node.
            List<object> rows = GetDataList().Cast<object>().ToList();
            return rows.Where(where).Select(row =>
            {
                IAuthResEntity item = Item(row);
                return new TreeNodeItem
                {
                    id = item.Key,
                    text = item.Name,
                    type = row is OrgUnit ? ((OguType)((OrgUnit)row).UnitType).ToString() : type.Name,
                    leaf = parent == null || !rows.Any(c => Parent(c) == item.Key)
                };
            }).ToList();
        }
    }
}
