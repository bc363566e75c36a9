/*
 * Describes the outcome of handling an action as an ActionResult plus an optional return value,
 * with shared static instances for the plain results. Result and ReturnValue stay settable, so a
 * change made to one of the shared instances is seen by every holder of it.
 */
using System;

namespace Cytera.Mesa.Gui.Action.Handle
{
    public class ActionResponse
    {
        public static readonly ActionResponse NotHandled = new ActionResponse(ActionResult.NotHandled, null);

        public static readonly ActionResponse Succeeded = new ActionResponse(ActionResult.Succeeded, null);

        public static readonly ActionResponse Failed = new ActionResponse(ActionResult.Failed, null);

        public static readonly ActionResponse Aborted = new ActionResponse(ActionResult.Aborted, null);

        private ActionResult _Result;
        private object _ReturnValue;

        /// <summary>
        /// Returns false for a null response and for every result other than Succeeded, so
        /// NotHandled, Failed and Aborted all count as not successful.
        /// </summary>
        public static bool IsSuccess(ActionResponse response)
        {
            return 
                response != null &&
                (response.Result == ActionResult.Succeeded);
        }

        /// <summary>
        /// A response built with no arguments counts as a success with a null return value.
        /// </summary>
        public ActionResponse()
            : this(ActionResult.Succeeded, null)
        {
        }

        public ActionResponse(ActionResult result)
            : this(result, null)
        {
        }

        public ActionResponse(ActionResult result, object returnValue)
        {
            _Result = result;
            _ReturnValue = returnValue;
        }

        public ActionResult Result
        {
            get
            {
                return _Result;
            }

            set
            {
                _Result = value;
            }
        }

        public object ReturnValue
        {
            get
            {
                return _ReturnValue;
            }

            set
            {
                _ReturnValue = value;
            }
        }
    }
}
