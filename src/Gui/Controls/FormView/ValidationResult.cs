using System;

namespace Cytera.Mesa.Gui.Controls.FormView
{
	/// <summary>
	/// Class representing the results of a validation.
	/// </summary>
	public class ValidationResult
	{
		/// <summary>
		/// The type of validation result.
		/// </summary>
		private readonly ValidationResultType _Type;

		/// <summary>
		/// The message for the value validation.
		/// </summary>
		private readonly String _Message;

		/// <summary>
		/// The title for the value validation.
		/// </summary>
		private readonly String _Title;

		/// <summary>
		/// Hash code of a value.
		/// </summary>
		private readonly int _HashCode;

		/// <summary>
		/// Instance denoting a valid validation result.
		/// </summary>
		public static readonly ValidationResult ValidInstance = new ValidationResult();

		/// <summary>
		/// Constructor.
		/// </summary>
		public ValidationResult()
			: this(ValidationResultType.Valid)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of validation result.</param>
		public ValidationResult(ValidationResultType type)
			: this(type, null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of validation result.</param>
		/// <param name="message">Message associated with validation result.</param>
		public ValidationResult(ValidationResultType type, String message)
			: this(type, message, null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of validation result.</param>
		/// <param name="message">Message associated with validation result.</param>
		/// <param name="title">Title associated with validation result.</param>
		public ValidationResult(ValidationResultType type, String message, String title)
		{
			// The hash is computed last, after all fields it reads are assigned.
			_Type = type;
			_Message = message;
			_Title = title;
			_HashCode = ComputeHashCode();
		}

		/// <summary>
		/// Validation result type.
		/// </summary>
		public ValidationResultType Type
		{
			get { return _Type; }
		}

		/// <summary>
		/// Message associated with validation result.
		/// </summary>
		public String Message
		{
			get { return _Message; }
		}

		/// <summary>
		/// Title associated with validation result.
		/// </summary>
		public String Title
		{
			get { return _Title; }
		}

		/// <summary>
		/// Checks for object equality.
		/// </summary>
		/// <param name="obj">The reference object to compare 
		/// against this <see cref="ValidationResult"/>.</param>
		/// <returns><c>true</c> if the argument references the same 
		/// instance otherwise <c>false</c>.</returns>
		public override Boolean Equals(object obj)
		{
			// Object.Equals here is reference equality, so this is a shortcut for the same
			// instance.
			if (base.Equals(obj))
			{
				return true;
			}

			ValidationResult comparison = obj as ValidationResult;
			if (comparison == null)
			{
				return false;
			}

			// check type
			if (Type != comparison.Type)
			{
				return false;
			}

			// check message
			if ((Message == null) ^ (comparison.Message == null))
			{
				return false;
			}
			if ((Message != null) && (comparison.Message != null))
			{
				// Messages are compared ordinally and case-sensitively.
				if (!Message.Equals(comparison.Message))
				{
					return false;
				}
			}

			// check title
			if ((Title == null) ^ (comparison.Title == null))
			{
				return false;
			}
			if ((Title != null) && (comparison.Title != null))
			{
				if (!Title.Equals(comparison.Title))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Hash function of current instance.
		/// </summary>
		/// <returns>Hash code of current instance.</returns>
		public override int GetHashCode() 
		{
			return _HashCode;
		}

		/// <summary>
		/// String representation of the instance.
		/// </summary>
		/// <returns>String representation of the value.</returns>
		public override String ToString()
		{
			// The title is left out, so results differing only by title print alike.
			return string.Format("{0}: {1}", Type, Message);
		}

		/// <summary>
		/// Method to compute the hash code of the value.
		/// </summary>
		/// <returns>Hash code of the instance.</returns>
		private int ComputeHashCode()
		{
			// XOR of the parts, so a message and title that are swapped give the same hash code.
			int hashCode = Type.GetHashCode();

			if (Message != null)
			{
				hashCode ^= Message.GetHashCode();
			}

			if (Title != null)
			{
				hashCode ^= Title.GetHashCode();
			}

			return hashCode;
		}
	}
}
