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
        /// Resolves the service and caches it untyped; asking for another T resolves that one.
        /// </summary>
        protected T GetService<T>() where T : IStronglyTypedService
        {
            if (!(_service is T))
            {
                _service = ServiceFactory.GetService<T>();
            }
            return (T)_service;
        }
    }
}
