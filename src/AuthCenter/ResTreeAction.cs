/*
 * Returns the resource tree nodes for a given node and type by resolving the resource tree service
 * on each call and forwarding to it.
 */
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;

using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Action.AuthCenter
{
    public class ResTreeAction
    {
        public ResQueryItem[] GetNodes(ResQueryItem node, int type)
        {
            IResourceTreeServiceService rs =
                ServiceFactory.GetService<IResourceTreeServiceService>();

            return rs.GetNodes(node, type);
        }
    }
}
