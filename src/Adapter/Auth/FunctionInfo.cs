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
        /// Builds the function, with its resource and group, from the entity types of assembly;
        /// the function and its resource are built-in, the group's resource is the one of
        /// FnGroup.DataItem.Id.
        /// </summary>
        public object GetRuntimeEntity(Assembly assembly)
        {
            dynamic fn = assembly.CreateInstance("VALRELIO.Auth.Biz.Fn.Entities.Functions");
            fn.FullCode = FullCode;
            fn.DisplayName = DisplayName;
            fn.ModuleCode = ModuleCode;
            fn.IsBuildin = true;
            fn.Label = Label;
            fn.Resource = Resource(assembly, DataItem);
            dynamic group = assembly.CreateInstance("VALRELIO.Auth.Biz.Fn.Entities.FnGroup");
            group.Code = FnGroup.Code;
            group.Name = FnGroup.Name;
            group.Resource = Resource(assembly, FnGroup.DataItem);
            group.Resource.ResourceId = FnGroup.DataItem.Id;
            fn.FnGroup = group;
            return fn;
        }

        static dynamic Resource(Assembly assembly, DataItemInfo item)
        {
            dynamic res = assembly.CreateInstance("VALRELIO.Auth.Biz.Res.Entities.DataResource");
            res.Name = item.Name;
            res.FullCode = item.FullCode;
            res.AdapterType = item.AdapterType;
            res.AdapterName = item.AdapterName;
            res.Descript = item.SerializeStr;
            res.IsBuildin = true;
            return res;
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
