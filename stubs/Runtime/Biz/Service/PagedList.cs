// Stand-in for the maker's platform (VALRELIO.Runtime): paged query results.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Runtime.Biz.Service
{
    public interface IPagedList
    {
        IList Entities { get; }
        int PageCount { get; }
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        bool IsFirstPage { get; }
        bool IsLastPage { get; }
    }

    public interface IPagedList<T> : IPagedList
    {
        new IList<T> Entities { get; }
    }

    /// <summary>
    /// One page of rows. Pages count from 1; a page size of 0 or less puts every row on one page.
    /// </summary>
    public class PagedList<T> : IPagedList<T>
    {
        public PagedList(IEnumerable<T> rows, int pageSize, int pageIndex)
        {
            List<T> all = rows.ToList();
            TotalCount = all.Count;
            PageSize = pageSize > 0 ? pageSize : Math.Max(all.Count, 1);
            PageIndex = Math.Max(pageIndex, 1);
            PageCount = (TotalCount + PageSize - 1) / PageSize;
            Entities = all.Skip((PageIndex - 1) * PageSize).Take(PageSize).ToList();
        }

        public List<T> Entities { get; private set; }
        public int PageCount { get; private set; }
        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }

        public bool IsFirstPage
        {
            get { return PageIndex <= 1; }
        }

        public bool IsLastPage
        {
            get { return PageIndex >= PageCount; }
        }

        IList<T> IPagedList<T>.Entities
        {
            get { return Entities; }
        }

        IList IPagedList.Entities
        {
            get { return Entities; }
        }
    }
}
