/*
 * Declares the contracts of the label, dispense rule and resource metadata services, each
 * implemented by the class of the matching name in this folder. The label contract extends
 * IEntityService<Label>, so LabelService needs no members of its own beyond what
 * EntityService<Label> gives. The other two extend IStronglyTypedService.
 */
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Res.Entities;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Services
{
    public interface ILabelService : IEntityService<Label>
    {
    }

    public interface IDispenseRuleService : IStronglyTypedService
    {
        /// <summary>
        /// The range of the session's user.
        /// </summary>
        DispenseRange GetCurrentDispense();

        IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount);
        void RegDispense(DispenseRule[] rules);
        /// <summary>
        /// Answers whether anything was deleted, rather than the count that the entity service's
        /// own BatchDelete gives.
        /// </summary>
        bool BatchDelete(long[] ids);
        /// <summary>
        /// DispenseRuleService declares no GetEntity, so this is met by its base
        /// EntityService&lt;DispenseRule&gt;.
        /// </summary>
        DispenseRule GetEntity(long id);

        /// <summary>
        /// Gives the users that data names the current user's range, added to their own with merge,
        /// else in its place.
        /// </summary>
        void SetDispenseRange(SetDispenseCmdData data, bool merge);

        /// <summary>
        /// Those of objs inside the current user's range.
        /// </summary>
        OrgUnit[] GetCurrentDispenseOrgUnits(OrgUnit[] objs);
    }

    /// <summary>
    /// The metadata and instances of resources, read by the adapter that AdapterType names.
    /// </summary>
    public interface IMateDataServiceService : IStronglyTypedService
    {
        /// <summary>
        /// adapterType is an AdapterID from AdapterConfig, and adapterDesc is the resource's
        /// Descript. In the implementation a miss gives null here.
        /// </summary>
        ResourceController GetCtrl(string adapterType, string adapterDesc);
        IResAdapter GetAdapter(string adapterType, string adapterDesc);
        bool Verify(string adapterType, string adapterDesc);
        IGTPPropertyInfoCollection GetMetaDataInfo(string adapterType, string adapterDesc);
        /// <summary>
        /// The ByType members take an entity type's full name and bypass AdapterConfig.
        /// </summary>
        IGTPPropertyInfoCollection GetMetaDataInfoByType(string fullType);
        /// <summary>
        /// Gives an empty list rather than null on a miss.
        /// </summary>
        IList GetDataList(string adapterType, string adapterDesc);
        GeneralDataPageInfo GetPagedList(string adapterType, string adapterDesc, int pageSize, int pageIndex, string condition);
        GeneralDataPageInfo GetPageedListByType(string type, int pageSize, int pageIndex);
        /// <summary>
        /// The sequences from here on come back empty, not null, when the adapter or its rows are
        /// missing.
        /// </summary>
        IEnumerable<IAuthResEntity> GetSelectedDataList(string adapterType, string adapterDesc, string filter);
        IEnumerable<TreeNodeItem> GetRootResource(string adapterType, string adapterDesc);
        IEnumerable<TreeNodeItem> GetChildResources(string adapterType, string adapterDesc, string pid, string type);
        IEnumerable<TreeNodeItem> GetRootByType(string type);
        IEnumerable<TreeNodeItem> GetChildNode(string type, string pid, string nodeType);
        IEnumerable<TreeNodeItem> GetOguRoot(int type);
        IEnumerable<TreeNodeItem> GetOguChild(int type, long id, OguType scene);
        /// <summary>
        /// True only when adapterType is configured with an OrgAdapter.
        /// </summary>
        bool IsFromOrgScriptFn(string adapterType, string adapterDesc);
        bool ScriptFnSupported(string adapter, string descript);
        IEnumerable<AuthResEntity> GetScriptFunctions(string adapterType, string adapterDesc);
        IEnumerable<AuthResEntity> GetScriptFunctionsByType(string fullName);
    }
}
