using System;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;


namespace VALRELIO.Auth.Action.AuthCenter
{
    /// <summary>
    /// All and JustAdd are negative so they never clash with SetRange (0) and CancleRange (1),
    /// which take implicit values.
    /// </summary>
    [Serializable]
    public enum RuleState
    {
        /// <summary>
        /// 所有。
        /// </summary>
        All = -2,
        /// <summary>
        /// 仅获取添加的。
        /// </summary>
        JustAdd = -1,
        /// <summary>
        /// 设置范围
        /// </summary>
        SetRange,
        /// <summary>
        /// 取消范围
        /// </summary>
        CancleRange,
    }
}
