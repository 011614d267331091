using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using PublicHousingApp.Classes;

namespace PublicHousingApp.Validation
{
	/// <summary>
	/// A form value with its rules. Only Value is saved with a model; the rules come back from the
	/// model's constructor.
	/// </summary>
	public class ValidatableObject<T> : IValidity
	{
		T value;
		bool isValid = true;
		bool isDisabled;
		bool isRequired;
		ObservableCollection<string> errors = new ObservableCollection<string>();

		public event PropertyChangedEventHandler PropertyChanged;

		[JsonIgnore]
		public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

		public T Value
		{
			get => value;
			set
			{
				if (Equals(this.value, value))
					return;
				this.value = value;
				RaisePropertyChanged();
			}
		}

		[JsonIgnore]
		public bool IsValid
		{
			get => isValid;
			set
			{
				if (isValid == value)
					return;
				isValid = value;
				RaisePropertyChanged();
			}
		}

		[JsonIgnore]
		public ObservableCollection<string> Errors
		{
			get => errors;
			set
			{
				errors = value;
				RaisePropertyChanged(nameof(FirstError));
				RaisePropertyChanged();
			}
		}

		[JsonIgnore]
		public string FirstError => Errors.FirstOrDefault();

		/// <summary>
		/// A disabled value (a hidden entry) always passes.
		/// </summary>
		[JsonIgnore]
		public bool IsDisabled
		{
			get => isDisabled;
			set
			{
				if (isDisabled == value)
					return;
				isDisabled = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// A required value must be given; rules that check a value is present run only while
		/// this is set.
		/// </summary>
		[JsonIgnore]
		public bool IsRequired
		{
			get => isRequired;
			set
			{
				if (isRequired == value)
					return;
				isRequired = value;
				RaisePropertyChanged();
			}
		}

		public bool Validate()
		{
			Errors.Clear();
			if (!IsDisabled)
			{
				foreach (var rule in Validations.Where(r => r.IsEnabled && (IsRequired || !r.IsCheckingForRequired) && !r.Check(Value)))
					Errors.Add(rule.ValidationMessage);
				if (IsRequired && !Errors.Any() && IsEmpty(Value))
					Errors.Add("This field is required.");
			}

			IsValid = !Errors.Any();
			RaisePropertyChanged(nameof(FirstError));
			return IsValid;
		}

		static bool IsEmpty(T value) => value switch
		{
			null => true,
			string text => string.IsNullOrWhiteSpace(text),
			PickerItem item => item.Id == -1,
			_ => false,
		};

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
