/*
 * Strategy contract that turns an ActionRequest into an ActionResponse through Invoke.
 */
using System;

namespace Cytera.Mesa.Gui.Action.Handle
{
    public interface IActionStrategy
    {
        ActionResponse Invoke(ActionRequest actionRequest);
    }
}
