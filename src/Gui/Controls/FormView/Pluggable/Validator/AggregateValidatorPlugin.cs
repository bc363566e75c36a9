/*
 * Combines several validators into one: the form element given to the aggregate is passed to every
 * child, the children run in list order, and the first result that is not Valid answers for the
 * whole group. Disposing the aggregate disposes every child.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Validator
{
	public class AggregateValidatorPlugin : AbstractValidatorPlugin
	{
		private IList<PluggableFormViewElement.IValidatorPlugin> _Validators;

		public AggregateValidatorPlugin(IEnumerable<PluggableFormViewElement.IValidatorPlugin> validators)
		{
			// Copies the sequence, so later changes to the passed collection do not change this
			// aggregate's validators.
			_Validators = new List<PluggableFormViewElement.IValidatorPlugin>(validators);
		}

		public IEnumerable<PluggableFormViewElement.IValidatorPlugin> Validators
		{
			get
			{
				return _Validators;
			}
		}

		public override PluggableFormViewElement FormViewElement
		{
			get
			{
				return base.FormViewElement;
			}
			set
			{
				base.FormViewElement = value;

				if (Validators != null)
				{
					foreach (PluggableFormViewElement.IValidatorPlugin validator in Validators)
					{
						validator.FormViewElement = value;
					}
				}
			}
		}

		public override ValidationResult ValidateValue(PluggableFormViewElement element)
		{
			if (Validators != null)
			{
				foreach (PluggableFormViewElement.IValidatorPlugin validator in Validators)
				{
					ValidationResult result = validator.ValidateValue(element);
					// Stops at the first non-Valid result, so with validators A, B, C where B
					// returns an error, C is never called; with no validators the result is
					// ValidInstance.
					if (result.Type != ValidationResultType.Valid)
					{
						return result;
					}
				}
			}

			return ValidationResult.ValidInstance;
		}

		public override ValidationResult ValidateEditorValue(PluggableFormViewElement element)
		{
			if (Validators != null)
			{
				foreach (PluggableFormViewElement.IValidatorPlugin validator in Validators)
				{
					ValidationResult result = validator.ValidateEditorValue(element);
					if (result.Type != ValidationResultType.Valid)
					{
						return result;
					}
				}
			}

			return ValidationResult.ValidInstance;
		}

		protected override void DisposeManagedResources()
		{
			if (_Validators != null)
			{
				foreach (PluggableFormViewElement.IValidatorPlugin validator in _Validators)
				{
					// Every child is disposed here and the list emptied, so a child shared with
					// another owner would be disposed under it.
					validator.Dispose();
				}
				_Validators.Clear();
			}
		}
	}
}
