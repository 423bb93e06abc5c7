using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Adapters.Internal;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// How the instances of a resource are shown: paged, as a tree, and with which properties.
    /// </summary>
    public class ResourceController
    {
        readonly IGTPPropertyInfoCollection metaInfo;

        public ResourceController(IGTPPropertyInfoCollection metaInfo, bool treeFormatAble)
        {
            this.metaInfo = metaInfo;
            TreeFormatAble = treeFormatAble;
            PageFormatAble = !treeFormatAble;
        }

        public bool PageFormatAble { get; private set; }
        public bool TreeFormatAble { get; private set; }

        public IGTPPropertyInfoCollection GetMetaInfoList()
        {
            return metaInfo;
        }
    }

    /// <summary>
    /// Reads the resources of one adapter type; descript is a resource's Descript.
    /// </summary>
    public interface IResAdapter
    {
        bool Verify(string descript);

        /// <summary>
        /// Null when the resources hold values, not instances.
        /// </summary>
        ResourceController GetController(string descript);

        /// <summary>
        /// The instances that descript names; null when the resources hold values.
        /// </summary>
        IEntityAdapter GetRows(string descript);

        IEnumerable<AuthResEntity> GetScriptFunctions(string descript);
    }

    /// <summary>
    /// Reads the rows of one entity type, each by its key and display name; a type with a
    /// parent property is a tree.
    /// </summary>
    public interface IEntityAdapter
    {
        IGTPPropertyInfoCollection GetMetaInfo();
        IList GetDataList();
        GeneralDataPageInfo GetPagedList(int pageSize, int pageIndex, string condition);

        /// <summary>
        /// The rows that a filter "$ids:1,2" names.
        /// </summary>
        IEnumerable<IAuthResEntity> GetSelectedDataList(string filter);

        IEnumerable<TreeNodeItem> GetRoot();
        IEnumerable<TreeNodeItem> GetChildren(string pid);
    }

    public interface IMetaInfoAble
    {
        AuthMetaData GetAuthMetaData();
    }

    /// <summary>
    /// What permission checks need of an entity type: its name, key and display property.
    /// </summary>
    public class AuthMetaData
    {
        public string TypeName { get; set; }
        public string KeyName { get; set; }
        public string NameField { get; set; }
    }

    public static class ResourceAdapterFactory
    {
        /// <summary>
        /// The adapter of the entity type named type (a tree by ParentID where it has one), or
        /// null when no entity type has that name.
        /// </summary>
        public static IEntityAdapter GetEntityAdapter(string type, string scene)
        {
            return EntityTypeAdapter.Of(type, "ParentID");
        }
    }

    public class AdapterCfgInfo
    {
        public string AdapterID { get; set; }
        public string AdapterName { get; set; }

        [ScriptIgnore]
        public IResAdapter Adapter { get; set; }
    }

    /// <summary>
    /// The resource adapters the product has.
    /// </summary>
    public static class AdapterConfig
    {
        public static readonly List<AdapterCfgInfo> AdapterConfigInfos = new List<AdapterCfgInfo>
        {
            new AdapterCfgInfo { AdapterID = "#BoolAdapter", AdapterName = "Yes or no", Adapter = new ValueAdapter() },
            new AdapterCfgInfo { AdapterID = "#DateTimeAdapter", AdapterName = "Date range", Adapter = new ValueAdapter() },
            new AdapterCfgInfo { AdapterID = "#NumAdapter", AdapterName = "Number range", Adapter = new ValueAdapter() },
            new AdapterCfgInfo { AdapterID = "OrgAdapter", AdapterName = "Organisation", Adapter = new OrgAdapter() },
            new AdapterCfgInfo { AdapterID = "EntityAdapter", AdapterName = "Entity", Adapter = new EntityAdapter() },
            new AdapterCfgInfo { AdapterID = "DataClientAdapter", AdapterName = "Data client", Adapter = new DataClientAdapter() }
        };
    }
}
