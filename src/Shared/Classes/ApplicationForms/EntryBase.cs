/*
 * Holds the bindable state of one form entry: each setter stores a value only when it differs from
 * the current one, then raises PropertyChanged with the property's name. The constructor listens
 * to its own PropertyChanged and pushes visibility and required state onto the attached IValidity.
 * Hiding an entry disables its validatable, and attaching a new validatable copies both current
 * flags onto it. Nothing in this class calls the two delegates; they are only stored and
 * announced.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PublicHousingApp.Models;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
	public class EntryBase : INotifyPropertyChanged
	{
		public EntryBase()
		{

			// Handlers run in subscription order, so this one runs before any handler added later.
			// For example, with a validatable attached, setting IsVisible to false sets its
			// IsDisabled to true.
			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == "IsVisible" && Validatable != null)
				{
					Validatable.IsDisabled = !IsVisible;
				}
				else if (args.PropertyName == "IsRequired" && Validatable != null)
				{
					Validatable.IsRequired = IsRequired;
				}
				else if (args.PropertyName == "Validatable" && Validatable != null)
				{
					// A newly assigned validatable gets both flags at once. Setting Validatable to
					// null skips all branches, and the old validatable keeps its flags.
					Validatable.IsDisabled = !IsVisible;
					Validatable.IsRequired = IsRequired;
				}
			};

		}

		public event PropertyChangedEventHandler PropertyChanged;

		IValidity validatable;

		public IValidity Validatable
		{
			get
			{
				return validatable;
			}
			set
			{
				// Object.Equals accepts null on either side. Assigning the same instance again
				// raises no event, so its flags are not synced again.
				if (System.Object.Equals(validatable, value))
					return;
				validatable = value;
				RaisePropertyChanged(() => Validatable);
			}
		}
		//The name diplayed to the user
		string infoText;

		public string InfoText
		{
			get
			{
				return infoText;
			}
			set
			{
				if (string.Equals(infoText, value, StringComparison.Ordinal))
					return;
				infoText = value;
				RaisePropertyChanged(() => InfoText);
			}
		}

		/// <summary>
		/// Starts as true, so a validatable attached to a new entry is enabled.
		/// </summary>
		private bool isVisible = true;
		//A function that returns the Visibility of the form
		Func<BaseModel, bool> isVisibleDelegate;

		public Func<BaseModel, bool> IsVisibleDelegate
		{
			get
			{
				return isVisibleDelegate;
			}
			set
			{
				if (System.Object.Equals(isVisibleDelegate, value))
					return;
				isVisibleDelegate = value;
				RaisePropertyChanged(() => IsVisibleDelegate);
			}
		}

		//Whether the form is shown
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				if (isVisible == value)
					return;
				isVisible = value;
				RaisePropertyChanged(() => IsVisible);
			}
		}



		//Function that decides is a form should show a red asterix
		Func<BaseModel, bool> isRequiredDelegate;
		public Func<BaseModel, bool> IsRequiredDelegate
		{
			get
			{
				return isRequiredDelegate;
			}
			set
			{
				if (System.Object.Equals(isRequiredDelegate, value))
					return;
				isRequiredDelegate = value;
				RaisePropertyChanged(() => IsRequiredDelegate);
			}
		}

		//True to show a red asterix
		bool isRequired;
		public bool IsRequired
		{
			get
			{
				return isRequired;
			}
			set
			{
				if (isRequired == value)
					return;
				isRequired = value;
				RaisePropertyChanged(() => IsRequired);
			}
		}


		//The number of margins a form is indented
		int indent;

		public int Indent
		{
			get
			{
				return indent;
			}
			set
			{
				if (indent == value)
					return;
				indent = value;
				RaisePropertyChanged(() => Indent);
			}
		}



		Thickness margin;

		public Thickness Margin
		{
			get
			{
				return margin;
			}
			set
			{
				// Thickness equality compares all four sides, so a margin with the same sides
				// raises no event.
				if (margin == value)
					return;
				margin = value;
				RaisePropertyChanged(() => Margin);
			}
		}

		Command focusCommand;
		public Command FocusCommand
		{
			get
			{
				return focusCommand;
			}
			set
			{
				if (System.Object.Equals(focusCommand, value))
					return;
				focusCommand = value;
				RaisePropertyChanged(() => FocusCommand);
			}
		}
		Command unFocusCommand;


		public Command UnFocusCommand
		{
			get
			{
				return unFocusCommand;
			}
			set
			{
				if (System.Object.Equals(unFocusCommand, value))
					return;
				unFocusCommand = value;
				RaisePropertyChanged(() => UnFocusCommand);
			}
		}

		/// <summary>
		/// The name comes from the lambda body: () =&gt; IsVisible yields "IsVisible", the string
		/// the constructor's handler matches. If the body is not a member access, the name is null.
		/// </summary>
		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			var member = property.Body as MemberExpression;
			OnPropertyChanged(new PropertyChangedEventArgs(member?.Member.Name));
		}

		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChanged?.Invoke(this, eventArgs);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
	}
}
