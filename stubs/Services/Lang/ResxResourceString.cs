// Stand-in for the maker's platform (VALRELIO.Services): language resources.
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Services.Lang
{
    /// <summary>
    /// Strings of the resource baseName, found in whichever loaded assembly embeds it.
    /// </summary>
    public class ResxResourceString
    {
        readonly ResourceManager manager;

        public ResxResourceString(string baseName)
        {
            Assembly holder = AppDomain.CurrentDomain.GetAssemblies()
                .First(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(baseName + ".resources"));
            manager = new ResourceManager(baseName, holder);
        }

        public string this[string key]
        {
            get { return manager.GetString(key); }
        }
    }

    public static class LangContext
    {
        /// <summary>
        /// The language of the current session.
        /// </summary>
        public static int CurrentUserPreferenceLanguageID
        {
            get { return SessionContext.Current.LanguageID; }
        }
    }
}
