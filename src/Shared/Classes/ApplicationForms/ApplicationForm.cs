/*
 * Holds a multi-page form over one model, tracks whether it is valid, and drives validation, field
 * visibility, keyboard navigation and the submit and close actions. When a change of Pages is
 * reported, the constructor hooks the validators of each page added afterwards, so that any Value
 * change calls CheckVisibility. CheckVisibility re-evaluates visibility and required flags against
 * Model, rebuilds each text entry's completion command and revalidates edited pages. Configure
 * should run once Pages is filled, since CheckVisibility and Validate iterate Pages directly.
 * Submitting goes through ValidateBeforeSubmit, which marks every page edited and jumps to the
 * first invalid one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Controls.UserDialogs.Maui;
using FreshMvvm.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using PublicHousingApp.Models;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class ApplicationForm : INotifyPropertyChanged
    {
        #region Properties

        public IPageModelCoreMethods CoreMethods { get; set; }

        public bool IsLoadingData { get; set; }
        /// <summary>
        /// Zero-based index into Pages; the setter keeps it within range.
        /// </summary>
        private int _selectedPageIndex = 0;

        #endregion

        #region Constructor

        public ApplicationForm( BaseModel model )
        {
            Model = model;

            if( CommitCommand == null )
            {
                CommitCommand = new Command( async () =>
                {
                    // Submission stops when any page is invalid; by then ValidateBeforeSubmit has
                    // already shown the alert and moved to the failing page.
                    if( !await ValidateBeforeSubmit() )
                    {
                        return;
                    }

                    await AcrCustom.GetAcrDialog().AlertAsync( "TO DO! This is where the form will be submitted to the api..." );

                } );
            }


            
            // Only pages added to the collection after this notification get their validators
            // hooked; items already in a collection when it is assigned raise no
            // CollectionChanged.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(Pages))
                {
                    Pages.CollectionChanged += (s, a) =>
                    {
                        // NewItems is null when pages are removed or cleared.
                        foreach (var item in a.NewItems ?? Array.Empty<object>())
                        {
                            foreach (var i in ((ApplicationPage) item).Entries)
                            {
                                if (i.Validatable != null)
                                {
                                    // Removing before adding keeps a validator from being hooked
                                    // twice if the same page is added again.
                                    i.Validatable.PropertyChanged -= ValidatablePropertyChanged;
                                    i.Validatable.PropertyChanged += ValidatablePropertyChanged;
                                }
                            }
                        }

                        // Uses each page's stored IsValid rather than revalidating, so no error
                        // messages are triggered here.
                        IsValid = Pages.All(e => e.IsValid);
                    };
                }
            };
        }

        #endregion

        #region Methods

        public void ValidatablePropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // Only value edits trigger the recheck; other property notifications from the
            // validator are ignored.
            if( args.PropertyName == nameof(IValidatable.Value) )
            {
                CheckVisibility();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        // Notifies
        public ObservableCollection<ApplicationPage> Pages { get; set; }


        public BaseModel Model { get; }

        public bool IsValid { get; private set; }

        #endregion

        [JsonIgnore]
        public bool HasBeenSubmitted { get; set; }


        public string Title { get; set; }

        public string StartAlert { get; set; }

        public ConfirmConfig StartConfirm { get; set; }

        public int SelectedPageIndex
        {
            get
            {
                return _selectedPageIndex;
            }
            set
            {
                // Assigning the current value does nothing and raises no notification.
                if( _selectedPageIndex == value )
                {
                    return;
                }

                // Out-of-range values are dropped: with 3 pages, setting 5 keeps the old index,
                // yet the notification below still fires, so listeners re-read the unchanged
                // value.
                if( value >= 0 && value < Pages.Count )
                {
                    _selectedPageIndex = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPageIndex)));
            }
        }

        #region Submit and Close button actions and commands

        public string CommitButtonText { get; set; } = "Submit";

        public Command CommitCommand { get; set; }

        public string CloseButtonText { get; set; } = "Close";

        public Command CloseCommand { get; set; }

        /// <summary>
        /// Close handler for sub-forms: it validates all pages and returns Model to the previous
        /// page model only when every page passes.
        /// </summary>
        public System.Action<ApplicationForm> DefaultCloseActionForSubForm = async (ApplicationForm form) =>
        {
            // Blocks a second close from starting while the first is still awaiting a dialog or
            // navigation; the flag is cleared in finally.
            if (form._isInClose)
            {
                return;
            }
            form._isInClose = true;

            // Set before validating, so the form counts as submitted even when validation fails.
            form.HasBeenSubmitted = true;

            try
            {
                bool isFormValid = true;

                foreach (var page in form.Pages)
                {
                    // Calling Validate before && ensures every page is validated and shows its
                    // errors even after an earlier page has failed.
                    isFormValid = page.Validate() && isFormValid;
                }

                if (isFormValid)
                {
                    // Only close when no validation errors.
                    await form.CoreMethods.PopPageModel(form.Model, true);
                }
                else
                {
                    // Has validation errors - show error message
                    await AcrCustom.GetAcrDialog().AlertAsync("There are validation errors. Please fix them before closing.");
                }
            }
            finally
            {
                form.IsLoadingData = false;
                form._isInClose = false;
            }

        };

        private bool _isInClose = false;

        public System.Action<ApplicationForm> DefaultCancelActionForSubForm = async (ApplicationForm form) =>
        {

            if( await AcrCustom.GetAcrDialog().ConfirmAsync( "Are you sure?" ) )
            {
                // Passing null returns no data to the previous page model, unlike the close
                // handler, which returns Model.
                await form.CoreMethods.PopPageModel( null, true );
            }
        };

        #endregion

        #region Methods

        public bool Validate()
        {
            var res = true;

            foreach( var page in Pages )
            {
                // The same non-short-circuit order: a false result from page 1 still lets pages 2
                // and 3 validate.
                res = page.Validate() && res;
            }

            return res;
        }

        /// <summary>
        /// Show the complete Alert if form has errors
        /// </summary>
        public async Task<bool> ValidateBeforeSubmit()
        {
            // validate all
            foreach( var page in Pages )
            {
                // Marking every page edited first lets HasError show on all invalid pages, not
                // only on the first.
                page.IsEdited = true;
                page.Validate();
            }

            foreach( var page in Pages )
            {
                // Validates again and stops at the first failing page in Pages order.
                if( !page.Validate() )
                {
                    await AcrCustom.GetAcrDialog().AlertAsync( $"There is a problem on page {page.PageNumber} - {page.Title}. Please complete all pages before submitting.", "Validation Error" );
                    try
                    {
                        // Treats PageNumber as 1-based, so a failure on page 3 selects index 2;
                        // any exception from the setter is swallowed and false is still returned.
                        SelectedPageIndex = page.PageNumber - 1;
                    }
                    catch( Exception )
                    {
                    }

                    return false;
                }
            }
            return true;
        }

        public void CheckVisibility()
        {
            foreach( var page in Pages )
            {
                foreach( var entry in page.Entries )
                {                    
                    if( entry.IsVisibleDelegate != null )
                    {                        
                        // Delegates read the whole Model, so a change in one field can show, hide
                        // or require entries on any page.
                        entry.IsVisible = entry.IsVisibleDelegate( Model );
                    }

                    if( entry.IsRequiredDelegate != null )
                    {
                        entry.IsRequired = entry.IsRequiredDelegate( Model );
                    }

                    if( entry is TextEntryBase entryBase )
                    {
                        // Only entries left at Default are switched to Next; an explicit Done or
                        // another return type is kept.
                        if (entryBase.ReturnType == ReturnType.Default)
                        {
                            entryBase.ReturnType = ReturnType.Next;
                        }

                        // The command is replaced on every CheckVisibility call, so it captures
                        // the current page and its entry list.
                        entryBase.CompletedCommand = new Command((a) =>
                        {
                            if (entryBase.ReturnType == ReturnType.Done)
                            {
                                // Done on any page but the last moves to the next page; on the
                                // last page it only dismisses the keyboard.
                                if( SelectedPageIndex < Pages.Count - 1 )
                                {
                                    SelectedPageIndex++;
                                    return;
                                }
                                else
                                {
                                    // close keyboard on Done by calling UnFocusCommand when no more pages left
                                    entryBase.UnFocusCommand?.Execute( this );
                                    return;
                                }
                            }
                            EntryBase entryToFocus = null;

                            // get next entry and focus it if available
                            var nextIndex = page.Entries.IndexOf( entryBase ) + 1;
                            if( nextIndex < page.Entries.Count )
                            {
                                // Takes the first later entry that is visible and focusable: for
                                // entries [A text, B hidden, C picker], completing A picks C.
                                entryToFocus = page.Entries.Skip( nextIndex ).FirstOrDefault( e => e.FocusCommand != null && e.IsVisible );
                            }

                            // close keyboard on Next when there aren't more text fields to focus (like a picker)
                            if( entryToFocus == null || entryToFocus is DateEntry || entryToFocus is PickerEntry || entryToFocus is SwitchEntry )
                            {
                                // With no target, or a date, picker or switch target, the keyboard
                                // is dismissed; in the example, A is unfocused before C gets
                                // focus.
                                entryBase.UnFocusCommand?.Execute( this );
                            }

                            entryToFocus?.FocusCommand?.Execute( this );
                        });

                        // Text entries on pages the user has not yet edited are not validated, so
                        // untouched fields show no errors.
                        if( page.IsEdited )
                        {
                            entryBase.Validatable?.Validate();
                        }
                    }
                }
            }

            // Runs after all entry flags are updated, so page validity reflects the new visibility
            // and required states.
            foreach( var page in Pages )
            {
                if( page.IsEdited )
                {
                    page.Validate();
                }
            }
        }

        /// <summary>
        ///     Call to ensure correct validations and visibility statuses
        /// </summary>
        public ApplicationForm Configure( bool hasLoaded = false )
        {
            CheckVisibility();
            // mark pages as edited when already loaded
            foreach( var page in Pages )
            {
                // With hasLoaded true, every page is marked edited and then validated, so errors
                // show at once; with false, pages keep their edited state and only
                // CheckVisibility's validation runs.
                if( hasLoaded )
                {
                    page.IsEdited = true;
                }
            }
            if( hasLoaded )
            {
                Validate();
            }
            // Returns the form itself so the call can be chained.
            return this;
        }

        #endregion

        #endregion
    }
}
