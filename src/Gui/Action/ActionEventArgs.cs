/*
 * Event data that pairs a UI event's raw sender and arguments with the action model it fired
 * against, so handlers can reach the model's action directly.
 */
using System;

namespace Cytera.Mesa.Gui.Action {
  public class ActionEventArgs : EventArgs {
    private object _EventSource;
    private EventArgs _EventArgs;
    private ActionModel _ActionModel;

    public ActionEventArgs(object eventSource, EventArgs eventArgs, ActionModel actionModel) {
      _EventSource = eventSource;
      _EventArgs = eventArgs;
      _ActionModel = actionModel;
    }

    public object EventSource {
      get { return _EventSource; }
    }

    public EventArgs EventArgs {
      get { return _EventArgs; }
    }

    public ActionModel ActionModel {
      get { return _ActionModel; }
    }

    /// <summary>
    /// Reads through ActionModel on each access, so a null model given to the constructor makes
    /// this throw.
    /// </summary>
    public Action Action {
      get { return ActionModel.Action; }
    }
  }
} 
