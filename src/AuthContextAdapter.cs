/*
 * Session context adapter that builds a context for a caller-set UserID, generating a new GUID for
 * the session key on every call, so keys are not reused.
 */
using System;
using System.Web;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Auth.Action
{
    class AuthContextAdapter : ISessionContextAdapter
    {
        public string GetSessionKey()
        {
            return Guid.NewGuid().ToString();
        }

        public string UserID { get; set; }
        public SessionContext GetSessionContext()
        {
            return new SessionContext(UserID,2052,Guid.NewGuid().ToString());
        }
    }
}
