/*
 * Provides a base for form models: property-change notification, option arrays for pickers, a
 * privacy-agreement flag and a list of file attachments. The constructor subscribes to its own
 * PropertyChanged before it assigns IAgree and Attachments, so those first assignments run through
 * the handler. Setting IAgree adds an IsTrueRule to it. Setting Attachments subscribes to the new
 * collection's changes and gives each file a DeleteCommand. That command calls DeleteAttachment,
 * which asks for confirmation before removing the file.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.Models
{


    public class BaseModel : INotifyPropertyChanged
    {
        ObservableCollection<ValidatableFile> _Attachments;
        /// <summary>
        /// The collection whose CollectionChanged is already subscribed, so that a re-raised
        /// Attachments notification can be told apart from a newly assigned collection.
        /// </summary>
        ObservableCollection<ValidatableFile> _watchedAttachments;
        private ValidatableObject<bool> _iagree;

        /// <summary>
        /// In each picker array, -1 with a blank label is the unselected entry. In YesNoTypes and
        /// HowCanConnect, the later values match the YesNo and HowToConnectEnum members.
        /// </summary>
        [JsonIgnore]
        public PickerItem[] AddressTypes = new PickerItem[] {
            new PickerItem(-1," "),
            new PickerItem(1,"Street Address"),
            new PickerItem(2,"PO Box"),
        };

        [JsonIgnore]
        public PickerItem[] HowCanConnect = new PickerItem[] {
            new PickerItem(-1," "),
            new PickerItem(1,"Email"),
            new PickerItem(2,"Phone"),
            new PickerItem(3,"Mail"),
        };

        [JsonIgnore]
        public PickerItem[] YesNoTypes = new PickerItem[] {
            new PickerItem(-1," "),
            new PickerItem(1,"Yes"),
            new PickerItem(2,"No"),
        };

        [JsonIgnore]
        public PickerItem[] GenderTypes = new PickerItem[] {
            new PickerItem(-1," "),
            new PickerItem(1,"Female"),
            new PickerItem(2,"Male"),
        };



        public BaseModel()
        {
            // This must be subscribed before the assignments at the end of the constructor, or
            // those assignments would skip the setup below.
            PropertyChanged += (sender, args) =>
            {

                switch (args.PropertyName)
                {
                    case nameof(IAgree):
                        // The rule is added every time IAgree is raised. The setter raises only
                        // for a different object, so each new ValidatableObject gets one rule.
                        IAgree.Validations.Add(new IsTrueRule
                        {
                            ValidationMessage = "Please agree to the privacy notice and declaration."
                        });
                        break;

                    case nameof(Attachments):
                        // Reached again on every change of the collection, because its handler
                        // below raises this name; each collection is set up once.
                        if (ReferenceEquals(_watchedAttachments, Attachments))
                            break;
                        _watchedAttachments = Attachments;
                        Attachments.CollectionChanged += (a, b) =>
                        {
                            // Listeners bound to Attachments see additions and removals. This also
                            // re-enters the case above, which stops at the reference check.
                            RaisePropertyChanged(nameof(Attachments));

                            // NewItems is null for removals and resets, so only added files get a
                            // command here.
                            if (b.NewItems != null)
                            {
                                foreach (ValidatableFile attachment in b.NewItems)
                                {
                                    // The lambda captures this attachment, so each command deletes
                                    // its own file.
                                    attachment.DeleteCommand = new Command(async obj =>
                                    {
                                        await DeleteAttachment(attachment);
                                    });
                                }
                            }
                        };

                        // CollectionChanged reports only later additions, so files already in an
                        // assigned collection are wired up here.
                        foreach (ValidatableFile attachment in Attachments)
                        {
                            attachment.DeleteCommand = new Command(async obj =>
                            {
                                await DeleteAttachment(attachment);
                            });
                        }

                        break;
                }
            };

            IAgree = new ValidatableObject<bool>();
            Attachments = new ObservableCollection<ValidatableFile>();
        }

        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<ValidatableFile> Attachments
        {
            get => _Attachments;
            set
            {
                // ObservableCollection compares by reference, so assigning the same instance again
                // raises nothing.
                if (Equals(_Attachments, value))
                {
                    return;
                }

                _Attachments = value;
                RaisePropertyChanged();
            }
        }

        public enum YesNo
        {
            Yes = 1,
            No = 2
        }

        public enum HowToConnectEnum
        {
            Email = 1,
            Phone = 2,
            Mail = 3
        }

        [Newtonsoft.Json.JsonIgnore]
        public ValidatableObject<bool> IAgree
        {
            get => _iagree;
            set
            {
                if (Equals(_iagree, value))
                {
                    return;
                }

                _iagree = value;
                RaisePropertyChanged();
            }
        }

        public virtual void HandleReverseInit(object initValue)
        {
            
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // For () => Name, the body is a MemberExpression and "Name" is raised. Any other body
            // shape passes null as the name.
            RaisePropertyChanged((property.Body as MemberExpression)?.Member.Name);
        }

        /// <summary>
        /// Assigns the field and raises the change only when the new value differs from the current
        /// one.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged(propertyName);
        }

        public async Task DeleteAttachment(ValidatableFile attachment)
        {
            // The file is removed only when the user confirms. The removal raises
            // CollectionChanged, which in turn re-raises Attachments.
            var deleteResponse = await AcrCustom.GetAcrDialog().ConfirmAsync("Are you sure you want to remove this attachment?");
            if (deleteResponse)
            {
                Attachments.Remove(attachment);
            }
        }

    }
}
