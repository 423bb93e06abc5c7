using System;

namespace VALRELIO.Auth.Biz.BizException
{
    /// <summary>
    /// A business error, named by its code.
    /// </summary>
    public class AuthBizException : Exception
    {
        public const string INVALID_PARAMS = "INVALID_PARAMS";

        public AuthBizException(string code)
            : base(code)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
