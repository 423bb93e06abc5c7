using System;
using VALRELIO.Auth.Biz.Fn.Entities;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    public class FnTreeServiceService : IFnTreeServiceService
    {
        public FuncQueryItem[] GetNodes(FuncQueryItem node, int containType)
        {
            throw new NotImplementedException();
        }
    }
}
