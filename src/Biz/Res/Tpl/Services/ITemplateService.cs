using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Tpl.Services
{
    public interface ITemplateService : IEntityService<Template>
    {
        void BatchUpdateEntity(Template[] templates);
        void BatchDeleteEntity(long[] ids);
        bool BatchAccredit(AccreditInfo info, TemplateDetails[] details);
        IPagedList GetPagedListByPoco(FuncPerCondition condition, int pageIndex, int pageSize, bool needCount);

        /// <summary>
        /// Adds the template unless its resource has one of that name; returns the new id, or 0.
        /// </summary>
        long UnForceInsertEntity(Template template);

        /// <summary>
        /// Adds the template, in place of the one of that name on its resource.
        /// </summary>
        long ForceInsertEntity(Template template);

        /// <summary>
        /// A new, unsaved template on a resource.
        /// </summary>
        Template GetEmptyEntityByResourceId(long resourceId);
    }
}
