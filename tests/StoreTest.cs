using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Auth.Tests
{
    /// <summary>
    /// Each test starts on an empty store (the built-in rows seeded again) as the system user "0".
    /// </summary>
    public abstract class StoreTest
    {
        protected StoreTest()
        {
            EntityStore.Reset();
            DataContextManager.SessionContext = new SessionContext("0", 2052, string.Empty);
        }
    }
}
