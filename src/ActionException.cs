/*
 * Exception type for action-layer failures, which can be created with or without a message.
 */
using System;

namespace VALRELIO.Auth.Action
{
    public class ActionException : Exception
    {
        public ActionException()
            : base()
        { }
        public ActionException(string message)
            : base(message)
        { }
    }
}
