/*
 * Finds the resource adapter whose AdapterID in AdapterConfig equals adapterType and passes
 * adapterDesc on to it. The ByType methods instead take the entity adapter of a named type from
 * ResourceAdapterFactory, under scene "auth". Most calls go through GetAdapter, then Rows for the
 * instances, then one read on the IEntityAdapter. A missing adapter or missing rows gives null for
 * single results, false for checks and, through Read, an empty sequence for lists. The org tree
 * methods read OrgUnit rows and keep only nodes of the asked kinds. No state is held: each call
 * looks the adapter up again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Adapters.Internal;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org.Entities;

namespace VALRELIO.Auth.Biz.Services
{
    /// <summary>
    /// Answers by the adapter that AdapterConfig lists under the adapter type; an unknown type has
    /// no controller, metadata or instances and does not verify.
    /// </summary>
    public class MateDataServiceService : IMateDataServiceService
    {
        public ResourceController GetCtrl(string adapterType, string adapterDesc)
        {
            IResAdapter adapter = GetAdapter(adapterType, adapterDesc);
            // The adapter itself may give null, for resources that hold values.
            return adapter == null ? null : adapter.GetController(adapterDesc);
        }

        public IResAdapter GetAdapter(string adapterType, string adapterDesc)
        {
            // The first entry with this ID wins, and == compares the IDs ordinally and case
            // sensitively.
            AdapterCfgInfo info = AdapterConfig.AdapterConfigInfos.FirstOrDefault(i => i.AdapterID == adapterType);
            return info == null ? null : info.Adapter;
        }

        public bool Verify(string adapterType, string adapterDesc)
        {
            IResAdapter adapter = GetAdapter(adapterType, adapterDesc);
            // An unknown type gives false without asking any adapter.
            return adapter != null && adapter.Verify(adapterDesc);
        }

        public IGTPPropertyInfoCollection GetMetaDataInfo(string adapterType, string adapterDesc)
        {
            IEntityAdapter rows = Rows(adapterType, adapterDesc);
            // Null both for an unknown type and for an adapter that gives no rows for adapterDesc.
            return rows == null ? null : rows.GetMetaInfo();
        }

        public IGTPPropertyInfoCollection GetMetaDataInfoByType(string fullType)
        {
            IEntityAdapter rows = ResourceAdapterFactory.GetEntityAdapter(fullType, "auth");
            return rows == null ? null : rows.GetMetaInfo();
        }

        public IList GetDataList(string adapterType, string adapterDesc)
        {
            IEntityAdapter rows = Rows(adapterType, adapterDesc);
            // Unlike the other misses, this gives an empty ArrayList rather than null.
            return rows == null ? new ArrayList() : rows.GetDataList();
        }

        public GeneralDataPageInfo GetPagedList(string adapterType, string adapterDesc, int pageSize, int pageIndex, string condition)
        {
            IEntityAdapter rows = Rows(adapterType, adapterDesc);
            return rows == null ? null : rows.GetPagedList(pageSize, pageIndex, condition);
        }

        public GeneralDataPageInfo GetPageedListByType(string type, int pageSize, int pageIndex)
        {
            IEntityAdapter rows = ResourceAdapterFactory.GetEntityAdapter(type, "auth");
            // No condition is passed, so the adapter is asked for a plain page.
            return rows == null ? null : rows.GetPagedList(pageSize, pageIndex, null);
        }

        public IEnumerable<IAuthResEntity> GetSelectedDataList(string adapterType, string adapterDesc, string filter)
        {
            return Read(Rows(adapterType, adapterDesc), rows => rows.GetSelectedDataList(filter));
        }

        public IEnumerable<TreeNodeItem> GetRootResource(string adapterType, string adapterDesc)
        {
            return Read(Rows(adapterType, adapterDesc), rows => rows.GetRoot());
        }

        public IEnumerable<TreeNodeItem> GetChildResources(string adapterType, string adapterDesc, string pid, string type)
        {
            return Read(Rows(adapterType, adapterDesc), rows => rows.GetChildren(pid));
        }

        public IEnumerable<TreeNodeItem> GetRootByType(string type)
        {
            return Read(ResourceAdapterFactory.GetEntityAdapter(type, "auth"), rows => rows.GetRoot());
        }

        public IEnumerable<TreeNodeItem> GetChildNode(string type, string pid, string nodeType)
        {
            return Read(ResourceAdapterFactory.GetEntityAdapter(type, "auth"), rows => rows.GetChildren(pid));
        }

        /// <summary>
        /// The root org units of the kinds in type (OguType flags; 0: all).
        /// </summary>
        public IEnumerable<TreeNodeItem> GetOguRoot(int type)
        {
            return OfKinds(Org().GetRoot(), type);
        }

        /// <summary>
        /// The org units under id of the kinds in scene (0: all).
        /// </summary>
        public IEnumerable<TreeNodeItem> GetOguChild(int type, long id, OguType scene)
        {
            // The kinds come from scene, and id goes to the adapter as text.
            return OfKinds(Org().GetChildren(id.ToString()), (int)scene);
        }

        public bool IsFromOrgScriptFn(string adapterType, string adapterDesc)
        {
            // An unknown type gives null, which is not an OrgAdapter, so the answer is false.
            return GetAdapter(adapterType, adapterDesc) is OrgAdapter;
        }

        public bool ScriptFnSupported(string adapter, string descript)
        {
            // Any stops at the first function found.
            return GetScriptFunctions(adapter, descript).Any();
        }

        public IEnumerable<AuthResEntity> GetScriptFunctions(string adapterType, string adapterDesc)
        {
            IResAdapter adapter = GetAdapter(adapterType, adapterDesc);
            return adapter == null ? Enumerable.Empty<AuthResEntity>() : adapter.GetScriptFunctions(adapterDesc);
        }

        public IEnumerable<AuthResEntity> GetScriptFunctionsByType(string fullName)
        {
            // Only the OrgUnit type offers script functions, the list OrgAdapter keeps statically;
            // any other name gives none.
            return fullName == typeof(OrgUnit).FullName ? OrgAdapter.ScriptFunctions : Enumerable.Empty<AuthResEntity>();
        }

        IEntityAdapter Rows(string adapterType, string adapterDesc)
        {
            IResAdapter adapter = GetAdapter(adapterType, adapterDesc);
            // Null when the type is unknown or the adapter has no rows for adapterDesc.
            return adapter == null ? null : adapter.GetRows(adapterDesc);
        }

        static IEnumerable<T> Read<T>(IEntityAdapter rows, Func<IEntityAdapter, IEnumerable<T>> read)
        {
            // Lets the list methods return empty rather than null on a miss; read runs only when
            // rows exist.
            return rows == null ? Enumerable.Empty<T>() : read(rows);
        }

        static IEntityAdapter Org()
        {
            // The OrgUnit adapter, which the factory builds as a tree by ParentID.
            return ResourceAdapterFactory.GetEntityAdapter(typeof(OrgUnit).FullName, "auth");
        }

        static IEnumerable<TreeNodeItem> OfKinds(IEnumerable<TreeNodeItem> nodes, int kinds)
        {
            // Each node's type string is parsed as an OguType name or number and tested against
            // the mask. A type parsing to 2 passes kinds 3 (2 & 3 = 2) but not kinds 4. A string
            // that is neither makes Enum.Parse throw, and ToList runs the test now, so that error
            // surfaces here.
            return nodes.Where(n => kinds == 0 || ((int)Enum.Parse(typeof(OguType), n.type) & kinds) != 0).ToList();
        }
    }
}
