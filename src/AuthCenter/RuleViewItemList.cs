/*
 * Result types returned by the function-permission actions. MetaDataInfo pairs an adapter's
 * property metadata with the entities a rule already selects. RuleViewItem is one flattened rule
 * row, and RuleViewItemList holds a page of those rows with its paging figures.
 */
using System;
using System.Collections.Generic;
using System.Web;
using VALRELIO.Auth.Biz.Entities;


namespace VALRELIO.Auth.Action.AuthCenter
{
public class MetaDataInfo : VALRELIO.Auth.Serialization.IJavaScriptConvertAble
    {

        public ViewFormatter.IGTPPropertyInfoCollection MetaInfo { get; set; }
        public List<ViewFormatter.IAuthResEntity> VisibleMetadata { get; set; }

        public List<System.Web.Script.Serialization.JavaScriptConverter> GetJavaScriptConverter()
        {
            // Converters come only from MetaInfo, so MetaInfo must be set before serialization
            // asks for them.
            return MetaInfo.GetJavaScriptConverter();
        }
    } 

    [Serializable]
    public class RuleViewItem
    {
        public long RuleId { get; set; }
        public bool Suspend { get; set; }
        public bool Inherit { get; set; }
        public bool IsAll { get; set; }
        public RuleState Status { get; set; }
        public string OptName { get; set; }
        public OptType OptType { get; set; }
        public string ModuleName { get; set; }
        public string OguName { get; set; }
        public string OguFullName { get; set; }
        public string OguCode { get; set; }
        public string UserGander { get; set; }
        public string DeptNodeType { get; set; }
        public OguType OguType { get; set; }
        public string ResType { get; set; }
        public string ResName { get; set; }
        public long ResId { get; set; }
        public bool IsAudited { get; set; }
    }

    public class RuleViewItemList
    {
        private List<RuleViewItem> _entities;
        public bool IsFirstPage { get; set; }

        public int TotalCount { get; set; }

        public bool IsLastPage { get; set; }

        public int PageCount { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public List<RuleViewItem> Entities
        {
            // The list is created on first access and kept, so Entities never returns null. It has
            // no setter, and callers fill it with Add or AddRange.
            get { return _entities ?? (_entities = new List<RuleViewItem>()); }
        }
    }
}
