using System;
using System.Collections.Generic;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// How the instances of a resource are shown: paged, as a tree, and with which properties.
    /// </summary>
    public class ResourceController
    {
        public bool PageFormatAble { get; set; }
        public bool TreeFormatAble { get; set; }

        public IGTPPropertyInfoCollection GetMetaInfoList()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads the instances of the resources of one adapter type.
    /// </summary>
    public interface IResAdapter
    {
    }

    /// <summary>
    /// Reads the rows of one entity type.
    /// </summary>
    public interface IEntityAdapter
    {
    }

    public interface IMetaInfoAble
    {
        AuthMetaData GetAuthMetaData();
    }

    public class AuthMetaData
    {
    }

    public static class ResourceAdapterFactory
    {
        public static IEntityAdapter GetEntityAdapter(string type, string scene)
        {
            throw new NotImplementedException();
        }
    }

    public class AdapterCfgInfo
    {
        public string AdapterID { get; set; }
        public string AdapterName { get; set; }
    }

    /// <summary>
    /// The resource adapters the product has.
    /// </summary>
    public static class AdapterConfig
    {
        public static readonly List<AdapterCfgInfo> AdapterConfigInfos = new List<AdapterCfgInfo>
        {
            new AdapterCfgInfo { AdapterID = "#BoolAdapter", AdapterName = "Yes or no" },
            new AdapterCfgInfo { AdapterID = "#DateTimeAdapter", AdapterName = "Date range" },
            new AdapterCfgInfo { AdapterID = "#NumAdapter", AdapterName = "Number range" },
            new AdapterCfgInfo { AdapterID = "OrgAdapter", AdapterName = "Organisation" },
            new AdapterCfgInfo { AdapterID = "EntityAdapter", AdapterName = "Entity" },
            new AdapterCfgInfo { AdapterID = "DataClientAdapter", AdapterName = "Data client" }
        };
    }
}
