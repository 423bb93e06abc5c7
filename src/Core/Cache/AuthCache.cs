using System.Collections.Generic;

namespace VALRELIO.Auth.Core.Cache
{
    public enum AuthCacheType
    {
        FunctionAccessControl
    }

    /// <summary>
    /// The caches of permission checks, one per kind; a change of rules clears its kind.
    /// </summary>
    public static class AuthCache
    {
        static readonly Dictionary<AuthCacheType, Dictionary<string, object>> caches = new Dictionary<AuthCacheType, Dictionary<string, object>>();

        public static void ClearCache(AuthCacheType type)
        {
            caches.Remove(type);
        }
    }
}
