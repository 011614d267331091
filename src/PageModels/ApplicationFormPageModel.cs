/*
 * Runs a multi-page application form. Init takes an ApplicationForm, numbers its pages, hands each
 * page the tap command, copies the form's button texts and commands, and mirrors the form's
 * SelectedPageIndex and IsLoadingData into this page model. Every change of SelectedPageIndex goes
 * through one PropertyChanged handler, whether it comes from Next, Previous, a page tap or the
 * form itself. That handler marks the single active page, marks the page being left as edited and
 * validates it, then writes the index back to the form. While the page is on the stack, a
 * SleepMessage saves Form.Model. The default close command asks whether to keep or delete the
 * model before it pops the page.
 */
using FreshMvvm.Maui;
using PublicHousingApp.Messages;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Validation;
using TinyMessenger;
using Controls.UserDialogs.Maui;
using System;

namespace PublicHousingApp.PageModels
{
    public class ApplicationFormPageModel : BasePageModel
	{
		readonly IFileService _fileService = null;
		readonly IUserDialogs _dialogs;
		readonly ITinyMessengerHub _messageHub;
		readonly TinyMessageSubscriptionToken _sleepMessage;
		/// <summary>
		/// Index of the page shown before the current one. It starts at 0, so the first move away
		/// from page 0 validates page 0.
		/// </summary>
		int _previousPageNumber;
		/// <summary>
		/// Set while the close command is running, so a second tap during the dialog or the save
		/// cannot start another save or delete and another pop.
		/// </summary>
		bool _isInClose;

        private string pageTitle;
        public override string PageTitle
        {
            get => pageTitle;
            set
            {
                if (string.Equals(pageTitle, value, StringComparison.Ordinal))
                    return;

                pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        private ApplicationForm form;
        public ApplicationForm Form
        {
            get => form;
            set
            {
                if (Equals(form, value))
                    return;

                form = value;
                // These dependent properties read Form.Pages, so bindings re-read them once a form
                // arrives.
                RaisePropertyChanged(nameof(IsNextVisible));
                RaisePropertyChanged(nameof(IsSubmitVisible));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(Form));
            }
        }

        int selectedPageIndex;
		public int SelectedPageIndex
		{
			get => selectedPageIndex;
            set
            {
                if (selectedPageIndex == value)
                    return;

                selectedPageIndex = value;
                RaisePropertyChanged(nameof(IsNextVisible));
                RaisePropertyChanged(nameof(IsPreviousVisible));
                RaisePropertyChanged(nameof(IsSubmitVisible));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(PreviousCommand));
                RaisePropertyChanged(nameof(SelectedPageIndex));
            }
        }

        /// <summary>
        /// Form must be set before this is read. With 3 pages, Next shows at indexes 0 and 1 only.
        /// </summary>
        public bool IsNextVisible => SelectedPageIndex < Form.Pages.Count - 1;

        public bool IsPreviousVisible => SelectedPageIndex > 0;

        /// <summary>
        /// True only on the last page. A one-page form shows Submit at once and never shows Next.
        /// </summary>
        public bool IsSubmitVisible => SelectedPageIndex == Form.Pages.Count - 1;

        /// <summary>
        /// Each read builds a new Command. Raising PropertyChanged for this name therefore rebinds
        /// the button to a fresh instance.
        /// </summary>
        public Command NextCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (SelectedPageIndex < Form.Pages.Count)
                        SelectedPageIndex++;
                });
            }
        }

		public Command PreviousCommand
		{
			get
			{
				return new Command(() =>
				{
					// Index 0 is the floor, so Previous on the first page does nothing.
					if (SelectedPageIndex > 0)
						SelectedPageIndex--;
				});
			}
		}

        /// <summary>
        /// Default text, replaced by the form's own text in Init.
        /// </summary>
        string commitButtonText = "Submit";
		public string CommitButtonText
        {
            get => commitButtonText;
            set
            {
                if (string.Equals(commitButtonText, value, StringComparison.Ordinal))
                    return;

                commitButtonText = value;
                RaisePropertyChanged (nameof(CommitButtonText));
            }
        }

		string closeButtonText = "Close";
		public string CloseButtonText
		{
            get => closeButtonText;
            set
			{
                if (string.Equals(closeButtonText, value, StringComparison.Ordinal))
                    return;

                closeButtonText = value;
                RaisePropertyChanged(nameof(CloseButtonText));
			}
		}

		public ApplicationFormPageModel(IFileService fileService, IUserDialogs dialogs, IAnalyticsService analytics, ITinyMessengerHub messageHub) : base(analytics)
		{
			_fileService = fileService;
			_dialogs = dialogs;
            _messageHub = messageHub;
            // The subscription token is held in a field so the subscription can be ended once the
            // form's page is closed; the handler reads Form at message time, so a Form still null
            // then would throw.
            _sleepMessage = _messageHub.Subscribe<SleepMessage>(async (message) =>
            {
                await _fileService.SaveModel(Form.Model);
            });
            PageWasPopped += (sender, args) => _messageHub.Unsubscribe(_sleepMessage);

            // closeCommand is still null here, so this default is always installed. Init replaces
            // it when the form supplies its own close command.
            CloseCommand = CloseCommand ?? new Command (async () =>
            {
                if (_isInClose)
                    return;

                _isInClose = true;

                try
                {
                    // Choosing "Save for later" keeps the model on disk. Any other answer deletes
                    // it. Either way the page is then popped.
                    if (await _dialogs.ConfirmAsync("Do you want to save this form so you can try again later?",
                    "Save for later?", "Save for later", "Don't save"))
                    {
                        // The loading indicator is raised only after the question is answered, so
                        // it covers the save or delete and the pop, not the dialog.
                        IsLoadingData = true;
                        await _fileService.SaveModel(Form.Model);
                    }
                    else
                    {
                        IsLoadingData = true;
                        await _fileService.DeleteModel<BaseModel>(Form.Model);
                    }

                    await CoreMethods.PopPageModel(null, true);
                }
                finally
                {
                    // Runs even if saving, deleting or popping throws, so the indicator clears and
                    // the command can run again.
                    IsLoadingData = false;
                    _isInClose = false;
                }
            });

            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(SelectedPageIndex))
                {
                    // Out-of-range indexes are ignored entirely: no page changes state and
                    // _previousPageNumber keeps its value. For example, with 3 pages, index 3 or
                    // -1 returns here.
                    if (SelectedPageIndex == -1 || SelectedPageIndex > Form.Pages.Count - 1)
                        return;

                    // If Form or Pages is null, the lifted comparison is false and the loop is
                    // skipped.
                    for (int i = 0; i < Form?.Pages?.Count; i++)
                    {
                        Form.Pages[i].IsActive = SelectedPageIndex == i;
                    }

                    // Moving from page 0 to page 2 marks page 0 as edited and validates it.
                    // Re-raising the same index changes nothing here.
                    if (_previousPageNumber >= 0 && _previousPageNumber != SelectedPageIndex)
                    {
                        Form.Pages[_previousPageNumber].IsEdited = true;
                        Form.Pages[_previousPageNumber].Validate();
                    }

                    // The form's own change handler set up in Init feeds back into
                    // SelectedPageIndex. Writing only on a difference keeps the two from echoing
                    // each other.
                    if (Form.SelectedPageIndex != SelectedPageIndex)
                        Form.SelectedPageIndex = SelectedPageIndex;

                    _previousPageNumber = SelectedPageIndex;
                }
            };
		}

		/// <summary>
		/// Data returned by a page popped above this one is passed on to the form's model.
		/// </summary>
		public override void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);
            Form?.Model?.HandleReverseInit(returnedData);
		}

		Command commitCommand;
		public Command CommitCommand
        {
            get => commitCommand;
            set
            {
                if (Equals(commitCommand, value))
                    return;

                commitCommand = value;
                RaisePropertyChanged(nameof(CommitCommand));
            }
        }

		Command closeCommand;
        public Command CloseCommand
        {
            get => closeCommand; set
            {
                if (Equals(closeCommand, value))
                    return;

                closeCommand = value;
                RaisePropertyChanged(nameof(CloseCommand));
            }
        }

        /// <summary>
        /// Any initData that is not an ApplicationForm leaves the page model empty. A form is
        /// expected to have at least one page, since Pages[0] is read unguarded.
        /// </summary>
        public override void Init(object initData) {
            base.Init(initData);

            var form = initData as ApplicationForm;

            if (form != null)
            {
                PageTitle = form.Title;

                int pageNumber = 1;

                foreach (var page in form.Pages)
                {
                    // Page numbers are 1-based; ProcessTapCommand turns them back into 0-based
                    // indexes.
                    page.PageNumber = pageNumber++;
                    page.ProcessTapCommand = ProcessTapCommand;
                }

                form.Pages[0].IsActive = true;

                CommitButtonText = form.CommitButtonText;
                // The form's commands take precedence. Without one, CommitCommand stays as it was
                // (null unless set earlier) and CloseCommand keeps the save-or-delete default.
                CommitCommand = form.CommitCommand ?? CommitCommand;
                CloseButtonText = form.CloseButtonText;
                CloseCommand = form.CloseCommand ?? CloseCommand;

                // Keeps this page model following the form when the form changes its own page or
                // loading state.
                form.PropertyChanged += (sender, args) =>
                {
                    switch (args.PropertyName)
                    {
                        case nameof(ApplicationForm.SelectedPageIndex):
                            SelectedPageIndex = form.SelectedPageIndex;
                            break;

                        case nameof(ApplicationForm.IsLoadingData):
                            IsLoadingData = form.IsLoadingData;
                            break;
                    }
                };

                // The form gets the same navigation methods, so its own commands can push and pop
                // pages.
                form.CoreMethods = CoreMethods;
                // Assigned last, so the visibility notifications fire after the pages are numbered
                // and wired.
                Form = form;
            }
        }

        /// <summary>
        /// Only calls the base, which marks the page as shown and records the page view.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing (sender, e);
        }

        /// <summary>
        /// Expects a 1-based page number as an int: a tap carrying 2 selects index 1. Any other
        /// parameter is ignored.
        /// </summary>
        public Command ProcessTapCommand
        {
            get
            {
                return new Command((obj) =>
                {
                    if (obj is int target)
                    {
                        SelectedPageIndex = target - 1;
                    }
                });
            }
        }

        /// <summary>
        /// StartConfirm takes precedence over StartAlert. The alert is shown only when its text is
        /// not blank, and neither dialog is awaited.
        /// </summary>
        public static void ShowAlert(ApplicationForm form, IUserDialogs dialogs)
		{
			if (form.StartConfirm != null)
			{
				dialogs.Confirm(form.StartConfirm);
			}
			else if (!string.IsNullOrWhiteSpace(form.StartAlert))
			{
				dialogs.AlertAsync(form.StartAlert);
			}

		}
	}
}
