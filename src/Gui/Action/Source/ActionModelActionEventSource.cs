/*
 * Action event source for a fixed ActionModel given at construction. It stores the model, builds
 * one ActionEventArgs holding the event source, empty args and the model, and subscribes to the
 * model before the constructor returns. The parameterless OnActionPerformed raises ActionPerformed
 * with that shared args object.
 */
using System;

namespace Cytera.Mesa.Gui.Action.Source
{
    public class ActionModelActionEventSource : ActionEventSource
    {
        private ActionModel     _ActionModel;
        private ActionEventArgs _ReusableActionEventArgs;
     
        public ActionModelActionEventSource(
            object eventSource, 
            ActionModel actionModel)
            : base(eventSource)
        {
            // Assigned before RegisterWithActionModel runs, because the base overload reads the
            // ActionModel property.
            _ActionModel = actionModel;            
            _ReusableActionEventArgs = 
                new ActionEventArgs(eventSource,
                                    EventArgs.Empty,
                                    actionModel);
                                    
            RegisterWithActionModel();                                    
        }

        public override ActionModel ActionModel
        {
            get { return _ActionModel; }
        }
        
        public ActionEventArgs ReusableActionEventArgs
        {
            get { return _ReusableActionEventArgs; }
        }        
        
        protected void OnActionPerformed()
        {
            OnActionPerformed(ReusableActionEventArgs);
        }
    }
}
