/*
 * Both bindable properties call Populate from their change callbacks, and an ItemsSource that
 * raises CollectionChanged calls it on every change too. This means any of these events clears the
 * children and builds one view per item from the template. Command is a plain property, not
 * bindable, and it is read only when a view is tapped.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

namespace PublicHousingApp.Controls
{
	/// <summary>
	/// A stack of one view per item, rebuilt when the items change; a tap on a view runs Command
	/// with its item.
	/// </summary>
	public class RepeaterView : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				var repeater = (RepeaterView)bindable;
				// The handler is moved from the old collection to the new one. Otherwise the old
				// list would keep triggering rebuilds and would keep this view referenced through
				// its event.
				if (oldValue is INotifyCollectionChanged oldCollection)
					oldCollection.CollectionChanged -= repeater.ItemsChanged;
				if (newValue is INotifyCollectionChanged newCollection)
					newCollection.CollectionChanged += repeater.ItemsChanged;
				repeater.Populate();
			});

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
			propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).Populate());

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		public ICommand Command { get; set; }

		void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Populate();

		void Populate()
		{
			// No view is reused, so even a single added item rebuilds every child and tap handler.
			Children.Clear();
			if (ItemsSource == null || ItemTemplate == null)
				return;

			foreach (var item in ItemsSource)
			{
				var content = ItemTemplate.CreateContent();
				// A template whose root is a ViewCell contributes its View. Any other root must
				// itself be a View, or the cast throws.
				var view = content is ViewCell cell ? cell.View : (View)content;
				view.BindingContext = item;
				var tap = new TapGestureRecognizer();
				// The lambda captures this item but reads Command at tap time. So a Command set
				// after Populate still works, and with no Command a tap does nothing.
				tap.Tapped += (sender, args) => Command?.Execute(item);
				view.GestureRecognizers.Add(tap);
				Children.Add(view);
			}
		}
	}
}
