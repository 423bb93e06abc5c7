using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Services
{
    public interface IDataResourceService : IEntityService<DataResource>
    {
        IPagedList GetPageList(string condition, int pageSize, int pageIndex, bool isNeedCount, bool isContainBuildIn, string FullCode);

        /// <summary>
        /// The resources whose FullCode is one of FullCodes or lies under one.
        /// </summary>
        ResQueryItem[] QueryByFullCodes(string[] FullCodes);
    }

    public interface IResourceTreeServiceService : IStronglyTypedService
    {
        ResQueryItem[] GetNodes(ResQueryItem node, int type);
    }
}
