using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Services
{
    /// <summary>
    /// The resource tree: modules (not leaves), then under a module the resources related to it by
    /// a ResModuleRel (leaves). Nothing reads type.
    /// </summary>
    public class ResourceTreeServiceService : IResourceTreeServiceService
    {
        public ResQueryItem[] GetNodes(ResQueryItem node, int type)
        {
            var rst = new List<ResQueryItem>();
            if (node == null || !node.leaf)
            {
                string code = node == null ? null : node.FullCode;
                rst.AddRange(FnTreeServiceService.ChildModules(code).Select(m => new ResQueryItem { id = m.ID, FullCode = m.FullCode, name = m.Name, subtype = 1 }));
                if (node != null)
                {
                    rst.AddRange(ServiceFactory.GetService<IDataResourceService>().GetList().Where(r => r.ResModuleRels.Any(rel => rel.ModuleCode == code))
                        .Select(r => new ResQueryItem { id = r.ResourceId, FullCode = r.FullCode, name = r.Name, subtype = 1, leaf = true }));
                }
            }
            return rst.ToArray();
        }
    }
}
