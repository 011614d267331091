/*
 * Tracks a bound collection of files and exposes whether it holds any, along with a command for
 * adding one. Assigning ItemsSource triggers the property-changed callback, which moves the
 * CollectionChanged subscription to the new collection and recomputes HasAttachment. Later adds
 * and removes recompute it through ItemsChanged.
 */
using System.Collections.ObjectModel;
using PublicHousingApp.Classes;

namespace PublicHousingApp.Controls;

public partial class AttachmentEditor
{
    /// <summary>
    /// The callback runs whether the value arrives through the CLR setter or through a binding
    /// calling SetValue directly, so the subscription is rewired either way.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(
            nameof(ItemsSource),
            typeof(ObservableCollection<ValidatableFile>),
            typeof(AttachmentEditor),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                ((AttachmentEditor)bindableObject).ItemsSourceChanged(bindableObject,
                    (ObservableCollection<ValidatableFile>)oldValue, (ObservableCollection<ValidatableFile>)newValue);
            });

    public ObservableCollection<ValidatableFile> ItemsSource
    {
        get => (ObservableCollection<ValidatableFile>)GetValue(ItemsSourceProperty);
        set
        {
            if (Equals(ItemsSource, value)) return;
            SetValue(ItemsSourceProperty, value);
            OnPropertyChanged();
        }
    }

    private void ItemsSourceChanged(BindableObject bindable, ObservableCollection<ValidatableFile> oldValue, ObservableCollection<ValidatableFile> newValue)
    {
        // The handler moves from the replaced collection to the new one, so only the bound
        // collection updates HasAttachment.
        if (oldValue != null)
        {
            oldValue.CollectionChanged -= ItemsChanged;
        }
        if (newValue != null)
        {
            newValue.CollectionChanged += ItemsChanged;
        }
        // A null source makes the lifted comparison false, so clearing ItemsSource sets
        // HasAttachment to false.
        HasAttachment = newValue?.Count > 0;
    }

    private void ItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        // Reads Count again after every change, e.g. removing the last file gives 0 > 0, which is
        // false.
        HasAttachment = ItemsSource?.Count > 0;
    }

    private bool _hasAttachment;
    public AttachmentEditor()
    {
        InitializeComponent();
    }

    public bool HasAttachment
    {
        get => _hasAttachment;
        set 
        {
            // Notifies only when the flag flips, so a count going from 1 to 2 raises no event.
            if (_hasAttachment == value) 
                return;
            _hasAttachment = value;
            this.OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty AddAttachmentCommandProperty =
        BindableProperty.Create(
            nameof(AddAttachmentCommand),
            typeof(Command),
            typeof(AttachmentEditor),
            null,
            BindingMode.OneWay);

    public Command AddAttachmentCommand
    {
        get => (Command)GetValue(AddAttachmentCommandProperty);
        set
        {
            if (Equals(AddAttachmentCommand, value)) return;
            SetValue(AddAttachmentCommandProperty, value);
            OnPropertyChanged();
        }
    }
}
