/*
 * Base for extender providers that attach extra properties to controls. Subclasses call
 * BindControl and UnbindControl to keep a set of controls and get a hook for each change, and they
 * use GetBoundControlProperties to fetch a per-control object that is created lazily. Disposing
 * runs the unbind hook for every control still bound and then empties both maps.
 */
using System;
using System.Collections.Generic;
using Cytera.Mesa.Gui.Controls;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    public abstract class PropertyProvider : Component, IExtenderProvider
    {
        #region Fields

        /// <summary>
        /// BindControl stores null as the value, so only the keys carry meaning here.
        /// </summary>
        private IDictionary _BoundControls = new Hashtable();
        private IDictionary _BoundControlProperties = new Hashtable();

        #endregion

        #region Constructors

        protected PropertyProvider() : this(null)
        {
        }

        /// <summary>
        /// When a container is given, the provider adds itself to it, so the container's disposal
        /// also disposes the provider.
        /// </summary>
        protected PropertyProvider(IContainer container)
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        #endregion Constructors
        #region Properties

        protected IDictionary BoundControls
        {
            get
            {
                return _BoundControls;
            }
        }

        #endregion Properties
        #region Methods

        bool IExtenderProvider.CanExtend(object target)
        {
            Control control = target as Control;
            // Targets that are not a Control are refused before the subclass filter runs.
            return control != null && CanProvideProperty(control);
        }

        protected virtual bool CanProvideProperty(Control control)
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Control control in _BoundControls.Keys)
                {
                    OnUnbindControl(control);
                }
                _BoundControls.Clear();
                _BoundControlProperties.Clear();
            }

            base.Dispose(disposing);       
        }

        protected void BindControl(Control control)
        {
            if (control != null)
            {
                // A control that is already bound is ignored, so OnBindControl runs once per
                // binding.
                if (!_BoundControls.Contains(control))
                {
                    _BoundControls[control] = null;
                    OnBindControl(control);
                }
            }
        }

        protected void UnbindControl(Control control)
        {
            if (control != null)
            {
                if (_BoundControls.Contains(control))
                {
                    // The hook runs while the control is still in the bound set.
                    OnUnbindControl(control);
                    _BoundControls.Remove(control);
                }
            }
        }

        protected virtual void OnBindControl(Control control)
        {

        }

        protected virtual void OnUnbindControl(Control control)
        {

        }

        protected object GetBoundControlProperties(Control control)
        {
            // Hashtable returns null for a missing key, which starts creation; a null from
            // CreateBoundControlProperties is stored but reads as missing, so the factory runs
            // again on the next call.
            object result = _BoundControlProperties[control];
            if (result == null)
            {
                result = CreateBoundControlProperties(control);
                _BoundControlProperties[control] = result;
            }
            return result;
        }

        protected abstract object CreateBoundControlProperties(Control control);

        #endregion Methods
    }
}
