using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Query;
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
            return Items(GetEntityList(new Criteria().SetFilter(Filter.In("FunctionId", ids))));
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
            return Items(GetList().Where(f => FullCodes.Any(code => f.FullCode == code || f.FullCode.StartsWith(code + "."))));
        }

        public void BatchRegFunction(Functions[] functions)
        {
            throw new NotImplementedException();
        }

        static FuncQueryItem[] Items(IEnumerable<Functions> functions)
        {
            return functions.Select(f => new FuncQueryItem
            {
                id = f.FunctionId,
                FullCode = f.FullCode,
                name = f.DisplayName,
                type = (int)OptType.Funcs,
                subtype = 1,
                leaf = true
            }).ToArray();
        }
    }
}
