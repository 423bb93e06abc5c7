using System;
using System.Collections.Generic;
using System.Reflection;
using VALRELIO.Auth.Biz.Entities;

namespace VALRELIO.Auth.Adapter.Auth
{
    /// <summary>
    /// A function as a client application registers it.
    /// </summary>
    public class FunctionInfo
    {
        public string FullCode { get; set; }
        public string DisplayName { get; set; }
        public string ModuleCode { get; set; }
        public Label Label { get; set; }
        public DataItemInfo DataItem { get; set; }
        public FnGroupInfo FnGroup { get; set; }

        /// <summary>
        /// Builds the function, with its resource and group, from the entity types of assembly.
        /// </summary>
        public object GetRuntimeEntity(Assembly assembly)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The data resource of a registered function or group; SerializeStr is its Descript.
    /// </summary>
    public class DataItemInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string FullCode { get; set; }
        public string AdapterType { get; set; }
        public string AdapterName { get; set; }
        public string SerializeStr { get; set; }
        public string ModuleCode { get; set; }
        public List<string> ModuleCodes { get; set; }
    }

    public class FnGroupInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public DataItemInfo DataItem { get; set; }
    }
}
