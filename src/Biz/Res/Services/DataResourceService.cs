/*
 * Stores data resources. The constructor seeds the built-in ones, paging filters by text, built-in
 * flag and code prefix, and lookups match code segments. Built-in rows take their FullCode, Name
 * and adapter settings from the Buildins table. Org rows share one serialized descriptor as their
 * Descript.
 */
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Services
{
    public class DataResourceService : EntityService<DataResource>, IDataResourceService
    {
        /// <summary>
        /// The built-in resources by FullCode and name: the value resources, whose adapter is
        /// their FullCode, and the org resources.
        /// </summary>
        static readonly string[,] Buildins =
        {
            { "#BoolAdapter", "Yes or no" },
            { "#DateTimeAdapter", "Date range" },
            { "#NumAdapter", "Number range" },
            { "#Org.Dept", "Departments" },
            { "#Org.DeptUser", "Department users" },
            { "#Org.OrgUnit", "Organisation units" }
        };

        public DataResourceService()
        {
            // The org descriptor is JSON of an EntityDescript naming OrgUnit's full type name. It
            // is built once and shared by every "#Org." row.
            string org = new JavaScriptSerializer().Serialize(new EntityDescript { TypeName = typeof(OrgUnit).FullName });
            EntityStore.Seed(() =>
            {
                for (int i = 0; i < Buildins.GetLength(0); i++)
                {
                    // GetLength(0) is the row count, six here. "#Org.Dept" gets AdapterType
                    // "OrgAdapter" and the JSON descriptor, while "#NumAdapter" gets AdapterType
                    // "#NumAdapter" and a null Descript.
                    bool isOrg = Buildins[i, 0].StartsWith("#Org.");
                    InsertEntity(new DataResource
                    {
                        FullCode = Buildins[i, 0],
                        Name = Buildins[i, 1],
                        AdapterType = isOrg ? "OrgAdapter" : Buildins[i, 0],
                        Descript = isOrg ? org : null,
                        IsBuildin = true
                    });
                }
            });
        }

        /// <summary>
        /// Pages the resources whose Name or AdapterName contains condition (empty: all), built-in
        /// ones only when isContainBuildIn, and under FullCode as a prefix when it is given.
        /// </summary>
        public IPagedList GetPageList(string condition, int pageSize, int pageIndex, bool isNeedCount, bool isContainBuildIn, string FullCode)
        {
            // Each criterion that is given is and-ed onto an empty And group. With no condition,
            // isContainBuildIn true and no FullCode, every resource is paged.
            Filter f = Filter.Group(GroupFilterType.And);
            if (!string.IsNullOrEmpty(condition))
            {
                f &= Filter.Like("Name", condition) | Filter.Like("AdapterName", condition);
            }
            if (!isContainBuildIn)
            {
                f &= Filter.Equal("IsBuildin", false);
            }
            if (!string.IsNullOrEmpty(FullCode))
            {
                // This is a plain prefix match with no "." boundary, so "#Org" matches "#Org.Dept"
                // and also any code such as "#Orga". That differs from the segment match in
                // QueryByFullCodes.
                f &= Filter.Like("FullCode", FullCode, MatchMode.Begin);
            }
            return GetPagedEntityList(new Criteria().SetFilter(f), pageSize, pageIndex, isNeedCount);
        }

        public ResQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            // A "." is appended to both sides so matching follows whole segments. "#Org" matches
            // "#Org.Dept" and "#Org.DeptUser" but not "#OrgX". IsChecked is left false on every
            // item.
            return GetList().Where(r => FullCodes.Any(code => (r.FullCode + ".").StartsWith(code + "."))).Select(r => new ResQueryItem
            {
                id = r.ResourceId,
                FullCode = r.FullCode,
                name = r.Name,
                subtype = 1,
                leaf = true
            }).ToArray();
        }
    }
}
