using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    public interface IFunctionsService : IEntityService<Functions>
    {
        /// <summary>
        /// Deletes function groups; their functions stay, without a group.
        /// </summary>
        void BatchRemoveGroup(long[] ids);

        FuncQueryItem[] GetReleVantFunctions(long[] ids);

        /// <summary>
        /// Moves functions into a group.
        /// </summary>
        void BatchUpdateGroupName(long[] ids, long groupId);

        /// <summary>
        /// Pages the functions under a tree node (a module or a group) that match condition.
        /// </summary>
        IPagedList GetPageList(string FullCode, string condition, int pageSize, int pageIndex, bool isNeedCount, string id, int type);

        /// <summary>
        /// The functions whose FullCode is one of FullCodes or lies under one.
        /// </summary>
        FuncQueryItem[] QueryByFullCodes(string[] FullCodes);

        /// <summary>
        /// Registers functions with their groups and resources, all or none.
        /// </summary>
        void BatchRegFunction(Functions[] functions);
    }

    public interface IFnGroupService : IEntityService<FnGroup>
    {
    }

    public interface IFnTreeServiceService : IStronglyTypedService
    {
        FuncQueryItem[] GetNodes(FuncQueryItem node, int containType);
    }
}
