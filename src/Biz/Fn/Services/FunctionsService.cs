using System;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    public class FunctionsService : EntityService<Functions>, IFunctionsService
    {
        public void BatchRemoveGroup(long[] ids)
        {
            throw new NotImplementedException();
        }

        public FuncQueryItem[] GetReleVantFunctions(long[] ids)
        {
            throw new NotImplementedException();
        }

        public void BatchUpdateGroupName(long[] ids, long groupId)
        {
            throw new NotImplementedException();
        }

        public IPagedList GetPageList(string FullCode, string condition, int pageSize, int pageIndex, bool isNeedCount, string id, int type)
        {
            throw new NotImplementedException();
        }

        public FuncQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            throw new NotImplementedException();
        }

        public void BatchRegFunction(Functions[] functions)
        {
            throw new NotImplementedException();
        }
    }
}
