using System;
using VALRELIO.Auth.Biz.Res.Entities;

namespace VALRELIO.Auth.Biz.Res.Services
{
    public class ResourceTreeServiceService : IResourceTreeServiceService
    {
        public ResQueryItem[] GetNodes(ResQueryItem node, int type)
        {
            throw new NotImplementedException();
        }
    }
}
