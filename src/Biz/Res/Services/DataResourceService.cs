using System;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Services
{
    public class DataResourceService : EntityService<DataResource>, IDataResourceService
    {
        public IPagedList GetPageList(string condition, int pageSize, int pageIndex, bool isNeedCount, bool isContainBuildIn, string FullCode)
        {
            throw new NotImplementedException();
        }

        public ResQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            throw new NotImplementedException();
        }
    }
}
