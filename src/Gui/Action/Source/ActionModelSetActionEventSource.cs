/*
 * An action event source whose model is whichever model a model set currently marks active. It
 * listens for the set's active-model change and moves its registration from the old model to the
 * new one.
 */
using System;
using Cytera.Mesa.Gui.Action;

namespace Cytera.Mesa.Gui.Action.Source {
  /// <summary>
  /// The ActionModelSetActionEventSource class.
  /// </summary>
  public class ActionModelSetActionEventSource : ActionEventSource {

    private ActionModelSet _ActionModelSet;

    public ActionModelSetActionEventSource(object eventSource, ActionModelSet actionModelSet)
      : base(eventSource) {
      _ActionModelSet = actionModelSet;
      _ActionModelSet.ActiveModelChanged += new ActiveActionModelChangedEventHandler(ActionModelSet_ActiveModelChanged);

      RegisterWithActionModel();
    }

    public override ActionModel ActionModel {
      get { return _ActionModelSet.ActiveModel; }
    }


    /// <summary>
    /// The previous model is unregistered first so this source is not left attached to two models;
    /// RegisterWithActionModel takes no argument, and the overridden ActionModel now yields the new
    /// active model.
    /// </summary>
    protected virtual void ActionModelSet_ActiveModelChanged(object sender, ActiveActionModelChangedEventArgs e) {
      UnregisterFromActionModel(e.PreviousActiveModel);
      RegisterWithActionModel();
    }
  }
} 
