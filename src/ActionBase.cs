using VALRELIO.Auth.Biz;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Services.Lang;

namespace VALRELIO.Auth.Action
{
    /// <summary>
    ///     系统业务动作基础类 ，所有的 Action 需继承此类
    /// </summary>
    public class ActionBase : PageUIController
    {
        #region Variables

        private object _service;

        #endregion

        /// <summary>
        /// Resolves the service once per controller instance and caches it untyped, so the first T
        /// requested wins for later calls.
        /// </summary>
        protected T GetService<T>() where T : IStronglyTypedService
        {
            if (_service == null)
            {
                _service = ServiceFactory.GetService<T>();
            }
            // A later call with a different T fails this cast, because the cached instance is the
            // one created for the first T.
            return (T)_service;
        }
    }
}
