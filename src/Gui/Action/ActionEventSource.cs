/*
 * Base for objects that raise ActionPerformed on behalf of an event source and follow an
 * ActionModel's state changes. The constructor ties this instance's lifetime to the source by
 * handing over a handler that calls Dispose, and prepares three delegates bound to overridable
 * hooks. A subclass supplies ActionModel and calls RegisterWithActionModel to subscribe those
 * delegates to the model's enabled, checked and shortcut key chord events. Disposal later
 * unsubscribes them from the model.
 */
using System;
using Cytera.Mesa.Collections;
using Cytera.Mesa.Util;

namespace Cytera.Mesa.Gui.Action
{
    public abstract class ActionEventSource : DisposeNotifier, IActionEventSource
    {
        private object      _EventSource;
        
        /// <summary>
        /// Created once in the constructor and used by both register and unregister, so each
        /// subscription has a matching removal.
        /// </summary>
        private EventHandler    _ActionModelEnabledChangedEventHandler;
        private EventHandler    _ActionModelCheckedChangedEventHandler;
        private EventHandler    _ActionModelShortcutKeyChordsChangedEventHandler;
        
        public ActionEventSource(object eventSource)
        {
            _EventSource = eventSource;

            DisposeUtils.RegisterForDisposed(eventSource, new EventHandler(EventSource_Disposed));
            
            _ActionModelEnabledChangedEventHandler =
                new EventHandler(ActionModelEnabledChanged);
            _ActionModelCheckedChangedEventHandler =
                new EventHandler(ActionModelCheckedChanged);
            _ActionModelShortcutKeyChordsChangedEventHandler =
                new EventHandler(ActionModelShortcutKeyChordsChanged);
        }
        
        public object EventSource
        {
            get { return _EventSource; }
        }
        
        /// <summary>
        /// The parameterless register and unregister overloads both read this, so it should return
        /// the same model at both times for the handlers to come off.
        /// </summary>
        public abstract ActionModel ActionModel { get; }

        public event ActionEventHandler ActionPerformed;

        protected virtual void RegisterWithActionModel()
        {
            RegisterWithActionModel(this.ActionModel);
        }
        
        protected virtual void RegisterWithActionModel(ActionModel actionModel)
        {
            // A null model is skipped, so registering or unregistering without a model does
            // nothing.
            if (actionModel != null)
            {
                actionModel.EnabledChanged += _ActionModelEnabledChangedEventHandler;
                actionModel.CheckedChanged += _ActionModelCheckedChangedEventHandler;
                actionModel.ShortcutKeyChordsChanged += 
                    _ActionModelShortcutKeyChordsChangedEventHandler;                
                
            }        
        }
        
        protected virtual void UnregisterFromActionModel()
        {
            UnregisterFromActionModel(this.ActionModel);
        }
        
        protected virtual void UnregisterFromActionModel(ActionModel actionModel)
        {
            if (actionModel != null)
            {
                actionModel.EnabledChanged -= _ActionModelEnabledChangedEventHandler;
                actionModel.CheckedChanged -= _ActionModelCheckedChangedEventHandler;
                actionModel.ShortcutKeyChordsChanged -= 
                    _ActionModelShortcutKeyChordsChangedEventHandler;                
                
            }        
        }

        protected virtual void OnActionPerformed(ActionEventArgs e)
        {
            if (ActionPerformed != null)
                ActionPerformed(this, e);
        }

        /// <summary>
        /// Empty hooks that subclasses override to react to the model's changes.
        /// </summary>
        protected virtual void ActionModelEnabledChanged(Object sender, EventArgs e)
        {}

        protected virtual void ActionModelCheckedChanged(Object sender, EventArgs e)
        {}
        
        protected virtual void ActionModelShortcutKeyChordsChanged(Object sender, EventArgs e)
        {}
        
        /// <summary>
        /// Handlers are detached from whatever ActionModel returns at the time of disposal.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            
            UnregisterFromActionModel();
        }
        
        private void EventSource_Disposed(Object sender, EventArgs e)
        {
            Dispose();
        }
    }    
}
