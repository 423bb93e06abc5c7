// Stand-in for the maker's platform (VALRELIO.Runtime): the page controller base of the web runtime.
using System.Collections;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Runtime.WebUI.Controllers
{
    /// <summary>
    /// The page shape that the web pages read.
    /// </summary>
    public interface IWebUIPager
    {
        IList Rows { get; }
        int Total { get; }
        int PageIndex { get; }
        int PageCount { get; }
    }

    public class PageUIController
    {
        class WebUIPager : IWebUIPager
        {
            public IList Rows { get; set; }
            public int Total { get; set; }
            public int PageIndex { get; set; }
            public int PageCount { get; set; }
        }

        protected IWebUIPager GetPager(IPagedList list)
        {
            return new WebUIPager { Rows = list.Entities, Total = list.TotalCount, PageIndex = list.PageIndex, PageCount = list.PageCount };
        }
    }
}
