/*
 * Draws a form's pages as a strip of numbered, clickable cells with a white underline under the
 * selected page. Setting ApplicationForm calls Rebuild, which removes the previous cells and
 * handlers, then lays out one star column per page with one-unit gap columns between them. Each
 * cell stacks a button that selects its page with a number, tick or cross label showing the page's
 * state. Handlers on each page and on the form are recorded in _unsubscribe; they update a cell
 * when its HasError changes and move the underline when SelectedPageIndex changes, until the next
 * Rebuild detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using SkiaSharp.Extended.UI.Controls;

namespace PublicHousingApp.Controls
{
    public class FormProgressBar : Grid
    {
        /// <summary>
        /// The gap columns hold no children, so the white background with zero spacing shows
        /// through them as one-unit dividers between cells.
        /// </summary>
        public FormProgressBar ()
        {
            BackgroundColor = Colors.White;
            RowSpacing      = 0;
            ColumnSpacing   = 0;
        }

        /// <summary>
        /// Every change of form clears and rebuilds the strip, then moves its subscription from the
        /// old form's page collection to the new one's, so that adding or removing pages rebuilds
        /// it again.
        /// </summary>
        public static readonly BindableProperty ApplicationFormProperty = BindableProperty.Create("ApplicationForm", typeof (ApplicationForm), typeof (FormProgressBar), null, BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                if (bindable is FormProgressBar self)
                {
                    // Here value is the old form, so its page collection stops triggering rebuilds
                    // for this strip.
                    if (value is ApplicationForm oldForm) oldForm.Pages.CollectionChanged -= self.PagesChanged;
                    try
                    {
                        // Any exception from Rebuild is swallowed, so the subscription below still
                        // runs for the new form.
                        self.Rebuild();
                    }
                    catch (Exception)
                    {
                    }

					// self.ApplicationForm already returns the new value at this point; a null
					// form gets no subscription.
					if (self.ApplicationForm != null) self.ApplicationForm.Pages.CollectionChanged += self.PagesChanged;
				}
            });
        public ApplicationForm ApplicationForm
        {
            get { return (ApplicationForm) GetValue(ApplicationFormProperty); }
            set
            {
                // Setting the same form again does nothing, so no rebuild happens.
                if (Equals(ApplicationForm, value)) return;
                SetValue(ApplicationFormProperty, value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Any add, remove or replace in the page collection rebuilds the whole strip rather than
        /// patching single cells.
        /// </summary>
        void PagesChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) => Rebuild();

        /// <summary>
        /// Takes the last build's handlers off the form and its pages, so only the cells shown now
        /// follow them.
        /// </summary>
        readonly List<Action> _unsubscribe = new List<Action>();

        protected void Rebuild ()
        {
            // Handlers are removed before the children are cleared, so no cell from the old build
            // is updated afterwards.
            _unsubscribe.ForEach(unsubscribe => unsubscribe());
            _unsubscribe.Clear();
            Children.Clear();
            ColumnDefinitions.Clear();
            // A null form leaves an empty grid; the row definitions from an earlier build stay.
            if (ApplicationForm == null) return;

            // For three pages this gives columns star, 1, star, 1, star, so the pages sit at
            // columns 0, 2 and 4.
            foreach (var page in ApplicationForm.Pages)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
                if (page != ApplicationForm.Pages.Last()) ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            }
            // Rows are created once and kept across rebuilds: a one-unit top line, the star cell
            // row, a three-unit row for the underline and a one-unit bottom line.
            if (RowDefinitions.Count == 0)
                            RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition {Height = 1},
                                new RowDefinition {Height = GridLength.Star},
                                new RowDefinition {Height = 3},
                                new RowDefinition {Height = 1}
                            };

            var i = 0;
            foreach (var page in ApplicationForm.Pages)
            {
                // The button fills the cell and takes Accent2 from the application resources when
                // the page is complete, PrimaryColor otherwise.
                var background = new Button
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = page.IsComplete ? (Color)Microsoft.Maui.Controls.Application.Current!.Resources["Accent2"] : (Color)Microsoft.Maui.Controls.Application.Current!.Resources["PrimaryColor"],
                    CornerRadius = 0
                };
                // The index is looked up at click time; IndexOf finds the page's first position in
                // the collection.
                background.Command = new Command(() => { ApplicationForm.SelectedPageIndex = ApplicationForm.Pages.IndexOf(page); });
                Children.Add(background);
                Grid.SetColumn(background,i);
                Grid.SetRow(background,1);
                // Spanning rows 1 and 2 lets the underline in row 2 sit over the bottom of the
                // button.
                Grid.SetRowSpan(background,2);
                // The number hides when the page is complete, and also when it has an error after
                // the form was submitted.
                var label = new Label
                {
                    Text = (ApplicationForm.Pages.IndexOf(page) + 1).ToString(),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.White,
                    IsVisible = !page.IsComplete && (!page.HasError || !ApplicationForm.HasBeenSubmitted),
                    BindingContext = page,
                    InputTransparent = true
                };
                Children.Add(label);
                Grid.SetColumn(label,i);
                Grid.SetRow(label,1);
                Grid.SetRowSpan(label,2);
                // The tick shows only while the page is complete.
                var tick = new faLabel
                {
                    Text = "\uF058",
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.White,
                    BindingContext = page,
                    InputTransparent = true,
                    IsVisible = page.IsComplete
                };
                Children.Add(tick);
                Grid.SetColumn(tick, i);
                Grid.SetRow(tick, 1);
                Grid.SetRowSpan(tick, 2);
                // The cross shows only for a page with an error once the form has been submitted.
                var cross = new faLabel
                {
                    Text = "\uF06A",
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.White,
                    BindingContext = page,
                    InputTransparent = true,
                    IsVisible = page.HasError && ApplicationForm.HasBeenSubmitted
                };
                Children.Add(cross);
                Grid.SetColumn(cross, i);
                Grid.SetRow(cross, 1);
                Grid.SetRowSpan(cross, 2);
                // Only HasError changes refresh the cell; other page property changes are ignored
                // here.
                System.ComponentModel.PropertyChangedEventHandler pageChanged = (sender, args) =>
                {
                    ApplicationPage p = sender as ApplicationPage;
                    if (args.PropertyName == "HasError")
                    {
                        FixPage(p, label, background, tick, cross);
                    }
                };
                page.PropertyChanged += pageChanged;
                // Stored so the next Rebuild detaches this exact delegate from this page.
                _unsubscribe.Add(() => page.PropertyChanged -= pageChanged);
                // Steps past the gap column to the next page's column.
                i += 2; // blank space cells
            }

            Border currentIndicator = new Border
            {
                BackgroundColor = Colors.White,
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            // A negative SelectedPageIndex means no page is selected, so no underline is added.
            if (ApplicationForm.SelectedPageIndex >= 0)
            {
                Children.Add(currentIndicator);
                // Index 2 gives ((2 + 1) * 2) - 2 = 4, the third page's column; the two-unit
                // border sits at the bottom of the three-unit row.
                Grid.SetColumn(currentIndicator, ((ApplicationForm.SelectedPageIndex + 1) * 2) - 2);
                Grid.SetRow(currentIndicator,2);
            }
            // Captured so the unsubscribe detaches from this form even after ApplicationForm has
            // moved on to another one.
            var form = ApplicationForm;
            System.ComponentModel.PropertyChangedEventHandler formChanged = (sender, args) =>
            {
                if (args.PropertyName == "SelectedPageIndex")
                {
                    Children.Remove(currentIndicator);
                    // A null form or a negative index lifts to false and leaves no underline after
                    // the old one is removed.
                    if (this.ApplicationForm?.SelectedPageIndex >= 0)
                    {
                        Border nextIndicator = new Border
                        {
                            BackgroundColor = Colors.White,
                            HeightRequest = 2,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.End
                        };
                        Children.Add(nextIndicator);
                        Grid.SetColumn(nextIndicator, ((ApplicationForm.SelectedPageIndex + 1) * 2) - 2);
                        Grid.SetRow(nextIndicator, 2);
                        // The next change removes this underline.
                        currentIndicator = nextIndicator;
                    }
                }
            };
            form.PropertyChanged += formChanged;
            _unsubscribe.Add(() => form.PropertyChanged -= formChanged);
        }

        /// <summary>
        /// Brings one cell's colour and label visibility into line with its page's current state.
        /// </summary>
        void FixPage (ApplicationPage p, Label label, Button background, faLabel tick, faLabel cross)
        {
            if (ApplicationForm == null) return;

            Color color;
            // Completion takes priority over error; ErrorColor is used for an incomplete page with
            // an error whether or not the form was submitted.
            if (p.IsComplete) color = (Color)Microsoft.Maui.Controls.Application.Current!.Resources["Accent2"];
            else if (p.HasError)
                color = (Color)Microsoft.Maui.Controls.Application.Current.Resources["ErrorColor"];
            else
                color = (Color)Microsoft.Maui.Controls.Application.Current.Resources["PrimaryColor"];
            label.IsVisible = !p.IsComplete && (!p.HasError || !ApplicationForm.HasBeenSubmitted);
            tick.IsVisible = p.IsComplete;
            // Before submission an error only changes the colour, and the number stays visible.
            cross.IsVisible = p.HasError && ApplicationForm.HasBeenSubmitted;

            background.BackgroundColor = color;
            label.IsVisible = !p.IsComplete && (!p.HasError || !ApplicationForm.HasBeenSubmitted);
        }
    }
}
