using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Tpl
{
    /// <summary>
    /// The query service "VALRELIO.Auth.Biz.Res.Tpl.TemplateQuery" over the templates.
    /// </summary>
    public class TemplateQuery : EntityService<Template>
    {
    }
}
