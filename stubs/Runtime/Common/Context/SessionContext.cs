// Stand-in for the maker's platform (VALRELIO.Runtime): the session of the signed-in user.
namespace VALRELIO.Runtime.Common.Context
{
    public class SessionContext
    {
        public SessionContext(string userId, int languageId, string key)
        {
            UserID = userId;
            LanguageID = languageId;
            Key = key;
        }

        public string UserID { get; private set; }
        public int LanguageID { get; private set; }
        public string Key { get; private set; }

        /// <summary>
        /// The session that DataContextManager holds.
        /// </summary>
        public static SessionContext Current
        {
            get { return DataContextManager.SessionContext; }
        }
    }

    public interface ISessionContextAdapter
    {
        string GetSessionKey();
        SessionContext GetSessionContext();
    }

    /// <summary>
    /// Holds the session. Until one is set, the platform's system user "0" is signed in.
    /// </summary>
    public static class DataContextManager
    {
        static ISessionContextAdapter adapter;
        static SessionContext context;

        public static void SetSessionAdapter(ISessionContextAdapter value)
        {
            adapter = value;
        }

        public static SessionContext SessionContext
        {
            get { return context ?? (adapter != null ? adapter.GetSessionContext() : new SessionContext("0", 2052, string.Empty)); }
            set { context = value; }
        }
    }
}
