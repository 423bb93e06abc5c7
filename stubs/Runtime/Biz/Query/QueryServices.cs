// Stand-in for the maker's platform (VALRELIO.Runtime): query service contracts.
using System.Collections;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Runtime.Biz.Query
{
    public interface IQueryService : IStronglyTypedService
    {
        IList GetEntityList(Criteria criteria);
    }

    public interface IQueryEntityService : IStronglyTypedService
    {
        IPagedList GetPagedEntityList(Criteria criteria, int pageSize, int pageIndex, bool needCount);
    }
}
