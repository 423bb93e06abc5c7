/*
 * The function template contract: base entity operations plus deletion by an array of ids.
 */
using VALRELIO.Auth.Biz.Fn.Tpl.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Tpl.Services
{
    public interface IFnTemplateService : IEntityService<FnTemplate>
    {
        void BatchDeleteEntity(long[] ids);
    }
}
