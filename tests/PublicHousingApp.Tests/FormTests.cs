/*
 * End-to-end tests that drive the app's forms through the shared Phone fixture. They open a form
 * from a tab's menu row, set validatable values and tap commands on the main thread, and read what
 * the app printed to Phone.Output. Each answer to an alert, confirm, sheet or picker is queued
 * with Answer before the tap that raises it. Submit waits for the reference number in the printed
 * reply and returns it, and the tests then read the JSON and files kept for that reference under
 * SubmissionsFolder. Since the app is shared, each test that opens a form first deletes that
 * form's saved draft, so the form opens empty.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.DataServices;
using PublicHousingApp.Models;
using PublicHousingApp.PageModels;
using PublicHousingApp.Pages;
using PublicHousingApp.Shared.Classes.ApplicationForms;

namespace PublicHousingApp.Tests;

/// <summary>
/// The Phone fixture comes in through the constructor, and xUnit does not run tests of one
/// collection in parallel, so these tests take turns on the one app and its output.
/// </summary>
[Collection("Phone")]
public class FormTests
{
    readonly Phone _phone;

    public FormTests(Phone phone) => _phone = phone;

    /// <summary>
    /// A tap on the menu row; returns the form shown.
    /// </summary>
    ApplicationFormPageModel Open<TMenu>(string tab, string row) where TMenu : BasePageModel
    {
        var menu = _phone.ShowTab<TMenu>(tab);
        // Items and SelectedMenuListItem are reached by reflection because TMenu is only known to
        // be a BasePageModel. Setting the selection on the main thread opens the row's form, so
        // the helper then waits for an ApplicationFormPage on top.
        _phone.OnMain(() => menu.GetType().GetProperty("SelectedMenuListItem").SetValue(menu,
            ((MenuListItem[])menu.GetType().GetProperty("Items").GetValue(menu)).Single(i => i.Text == row)));
        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, $"the form {row}");
        return _phone.TopModel<ApplicationFormPageModel>();
    }

    /// <summary>
    /// Values are set through OnMain so that each change, and whatever it sets off in the page,
    /// happens on the main thread.
    /// </summary>
    void Set<T>(PublicHousingApp.Validation.ValidatableObject<T> validatable, T value) => _phone.OnMain(() => validatable.Value = value);

    /// <summary>
    /// Searches every page of the form for the one ButtonEntry with this text. Single throws when
    /// none or several match.
    /// </summary>
    ButtonEntry Button(ApplicationForm form, string text) =>
        form.Pages.SelectMany(p => p.Entries).OfType<ButtonEntry>().Single(b => b.Text == text);

    /// <summary>
    /// Submit, with the answer to "Save?" typed: 1 don't save, 2 save for later.
    /// </summary>
    string Submit(ApplicationFormPageModel page, string saveAnswer)
    {
        // Output's length is taken before the tap, so the wait and the search look only at text
        // printed afterwards. The reference is the text between "Your reference number is " and
        // the next full stop, so "...is ABC-1." gives ABC-1.
        var mark = _phone.Output.Length;
        // The save answer is queued ahead of the commit tap that leads to the question.
        _phone.Answer(saveAnswer);
        _phone.Tap(page.CommitCommand);
        _phone.WaitForOutput(mark, "Your reference number is");
        _phone.WaitFor(() => _phone.TopPage is not ApplicationFormPage, "the form closed");
        var output = _phone.Output.Since(mark);
        var start = output.IndexOf("Your reference number is ") + "Your reference number is ".Length;
        return output.Substring(start, output.IndexOf('.', start) - start);
    }

    void FillTenant(ValidatablePerson tenant)
    {
        // Both names, a birth date in the past and one phone number, which satisfies the person's
        // at-least-one-number rule.
        Set(tenant.FirstName, "Jo");
        Set(tenant.LastName, "Citizen");
        Set(tenant.DOB, new DateTime(1980, 5, 17));
        Set(tenant.MainContactNumber, "07 3000 0000");
    }

    void FillAddress(ValidatableAddress address)
    {
        // The suburb is given as name and postcode in one string, then the street and the street
        // number.
        Set(address.SuburbPostcode, "SPRING HILL 4000");
        Set(address.Street, "WICKHAM TERRACE");
        Set(address.UnitStreetNo, "12");
    }

    [Fact]
    public async Task AddHouseholdMemberFormIsSentWithItsMemberAndAttachment()
    {
        // A draft left by an earlier test or run would open with its answers, so it is removed
        // first.
        await new FileService().DeleteModel<AddHouseholdMemberModel>();
        var mark = _phone.Output.Length;
        var page = Open<PublicHousingPageModel>("Services", "Add household member");
        // The form shows its notice as an alert on opening, and the wait looks only at output
        // printed since mark.
        _phone.WaitForOutput(mark, "[Alert] Use this form to let us know who has moved into your property.");
        var form = page.Form;
        var model = (AddHouseholdMemberModel)form.Model;
        Assert.Equal(new[] { "Details", "Address", "New person", "Attach", "Confirm" }, form.Pages.Select(p => p.Title));

        // The rental agreement number, the tenant and a contact choice fill the Details page. The
        // choice is HowCanConnect[2], taken from the model's own list rather than built here.
        Set(model.RentalAgreementNumber, "100200300");
        FillTenant(model.Tenant);
        Set(model.HowToContact, model.HowCanConnect[2]);
        // Next on a filled first page moves to index 1 and marks page 0 complete.
        _phone.Tap(page.NextCommand);
        Assert.Equal(1, _phone.OnMain(() => page.SelectedPageIndex));
        Assert.True(_phone.OnMain(() => form.Pages[0].IsComplete));

        // Submitting with the address missing reports that page and selects it.
        _phone.Tap(page.NextCommand);
        mark = _phone.Output.Length;
        // Commit while the address is blank names the page counted from 1 ("page 2") and leaves
        // SelectedPageIndex at 1, counted from 0.
        _phone.Tap(page.CommitCommand);
        _phone.WaitForOutput(mark, "[Alert] Validation Error: There is a problem on page 2 - Address.");
        Assert.Equal(1, _phone.OnMain(() => page.SelectedPageIndex));
        // The progress strip underlines the page shown, and no page it showed before.
        Assert.Equal(new[] { 2 }, _phone.OnMain(() => Descendants(_phone.TopPage).OfType<PublicHousingApp.Controls.FormProgressBar>().Single()
            .Children.OfType<Border>().Select(b => Grid.GetColumn((BindableObject)b)).ToArray()));

        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);

        // The member sub-form opens inside the form and its Ok returns the member to the list.
        _phone.Tap(Button(form, "Add household member").Command);
        // The sub-form is another ApplicationFormPageModel, told apart from the main one only by
        // its Form.
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form != form, "the member sub-form");
        var subPage = _phone.TopModel<ApplicationFormPageModel>();
        // The member's fields are set directly on the sub-form's Tenant. Each picker value here is
        // a new PickerItem with an Id and a name.
        var member = ((AddHouseholdMemberAddMemberModel)subPage.Form.Model).Tenant;
        Set(member.FirstName, "Alex");
        Set(member.LastName, "Citizen");
        Set(member.DOB, new DateTime(2001, 2, 3));
        Set(member.Gender, new PickerItem(2, "Male"));
        Set(member.IndigenousOrigin, new PickerItem(1, "None of the above"));
        Set(member.DateMoveIn, new DateTime(2026, 11, 1));
        Set(member.BasicRelationship, new PickerItem(2, "Dependent (Son, Daughter)"));
        Set(member.AdditionalRelationship, new PickerItem(4, "None"));
        Set(member.NumberOfDays, new PickerItem(7, "7 days"));
        Set(member.OwnsProperty, new PickerItem(2, "No"));
        Set(member.IncomeTypePicker, new PickerItem(2, "Wages"));
        Set(member.WeeklyIncome, "450");
        Set(member.ReceivesCentrelink, new PickerItem(2, "No"));
        // Ok on the filled sub-form returns to the main form, whose list then holds one member
        // named by first and last name.
        _phone.Tap(subPage.CommitCommand);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form == form, "the form again");
        Assert.Equal("Alex Citizen", _phone.OnMain(() => Assert.Single(model.AllHouseholdMembers.Value).FullName));

        // A tap on the member reopens it in the sub-form.
        var cellTap = _phone.OnMain(() => Descendants(_phone.TopPage).OfType<PublicHousingApp.Controls.Cells.AddMemberCell>().Single()
            .GestureRecognizers.OfType<TapGestureRecognizer>().First(t => t.Command != null).Command);
        _phone.Tap(cellTap);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form != form, "the member reopened");
        var reopened = _phone.TopModel<ApplicationFormPageModel>();
        // The reopened sub-form edits the very Tenant object that was filled before, not a copy.
        Assert.Same(member, ((AddHouseholdMemberAddMemberModel)reopened.Form.Model).Tenant);
        _phone.Answer("1");
        // Closing the reopened sub-form with answer 1 returns to the main form.
        _phone.Tap(reopened.CloseCommand);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form == form, "the form again");

        // Deleting asks first; declining keeps the member.
        mark = _phone.Output.Length;
        // The answer is queued before the tap because the confirm comes while the delete command
        // runs. Waiting for the confirm text ensures the command has got that far before the count
        // is checked.
        _phone.Answer("2");
        _phone.Tap(member.DeleteCommand);
        _phone.WaitForOutput(mark, "[Confirm] Are you sure you want to remove 'Alex Citizen' from the application?");
        Assert.Single(_phone.OnMain(() => model.AllHouseholdMembers.Value));

        var evidence = Path.Combine(Phone.DataFolder, "payslip.pdf");
        await File.WriteAllTextAsync(evidence, "payslip");
        // The sheet's chosen option runs on the main thread, as the page's own changes do.
        var addedOnMainThread = false;
        _phone.OnMain(() => model.Attachments.CollectionChanged += (sender, args) => addedOnMainThread = MainThread.IsMainThread);
        // Option 1 of the attach sheet, with the path written above as the file the picker
        // returns.
        _phone.Answer("1", evidence);
        // Page 3 is the "Attach" page, which holds the form's one AttachmentEntry.
        _phone.Tap(form.Pages[3].Entries.OfType<AttachmentEntry>().Single().AddAttachmentCommand);
        _phone.WaitFor(() => model.Attachments.Count == 1, "the evidence attached");
        Assert.True(addedOnMainThread);
        Set(model.IAgree, true);

        // Answer 1: the draft is not kept after sending, which LoadModel giving null below
        // confirms.
        var reference = Submit(page, "1");

        var folder = Path.Combine(_phone.SubmissionsFolder, reference);
        // The server kept the request JSON under the request code's name and the attachment under
        // its own file name.
        Assert.Contains("\"FirstName\":\"Alex\"", File.ReadAllText(Path.Combine(folder, "AddHouseholdMember.json")));
        Assert.True(File.Exists(Path.Combine(folder, "payslip.pdf")));
        Assert.Null(await new FileService().LoadModel<AddHouseholdMemberModel>());

        // Back at the menu, which opens a form again.
        Assert.IsType<PublicHousingPage>(_phone.TopPage);
        // A quick second tap while a saved form is read opens no second form.
        await new FileService().SaveModel(new AddHouseholdMemberModel());
        var row = _phone.ShowTab<PublicHousingPageModel>("Services").Items.Single(i => i.Text == "Add household member");
        // Both executions run in one main-thread call, so the second starts before the first has
        // shown its form.
        _phone.OnMain(() => { row.Command.Execute(null); row.Command.Execute(null); });
        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, "the form again");
        // The pause lets a second push, if one were coming, land before the modal stack is
        // counted. One entry means one form.
        Thread.Sleep(300);
        Assert.Single(_phone.OnMain(() => _phone.Host.Window.Navigation.ModalStack));
        var again = _phone.TopModel<ApplicationFormPageModel>();
        // The form opened now is a new one, not the form that was submitted.
        Assert.NotSame(form, again.Form);
        // Answer 2 at close deletes the draft saved above, leaving no draft for later tests.
        _phone.Answer("2");
        _phone.Tap(again.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");
    }

    /// <summary>
    /// A depth-first walk of LogicalChildren, each child followed by its own descendants. The
    /// starting element itself is not returned.
    /// </summary>
    static IEnumerable<Element> Descendants(Element element) =>
        element.LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

    /// <summary>
    /// What the form's message label for the validatable shows.
    /// </summary>
    string Message(object validatable) => _phone.OnMain(() => Descendants(_phone.TopPage).OfType<Label>()
        .Single(l => l is not PublicHousingApp.Controls.faLabel && l.BindingContext is ValidationLabel label && label.Validatable == validatable).Text);

    void FillContact(BaseModel model, ValidatablePerson tenant, PublicHousingApp.Validation.ValidatableObject<PickerItem> howToContact)
    {
        // The tenant's details plus the third contact choice from the model's own list.
        FillTenant(tenant);
        Set(howToContact, model.HowCanConnect[2]);
    }

    [Fact]
    public async Task RemoveHouseholdMemberFormIsSentWithTheMemberLeaving()
    {
        await new FileService().DeleteModel<RemoveHouseholdMemberModel>();
        var mark = _phone.Output.Length;
        // The start notice asks Ok or Contact.
        _phone.Answer("1");
        var page = Open<PublicHousingPageModel>("Services", "Remove household member");
        _phone.WaitForOutput(mark, "[Confirm] Use this form to let us know who has moved out of your home.");
        var form = page.Form;
        var model = (RemoveHouseholdMemberModel)form.Model;
        Assert.Equal(new[] { "Details", "Address", "Tenants", "Attach", "Confirm" }, form.Pages.Select(p => p.Title));

        Set(model.RentalAgreementNumber, "100200300");
        FillContact(model, model.Tenant, model.HowToContact);
        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);

        _phone.Tap(Button(form, "Remove household member").Command);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form != form, "the member sub-form");
        var subPage = _phone.TopModel<ApplicationFormPageModel>();
        var subModel = (RemoveHouseholdMemberAddMemberModel)subPage.Form.Model;
        // Ok with the member's details missing keeps the sub-form open.
        mark = _phone.Output.Length;
        // With the member's details blank, Ok leaves the sub-form open and shows an alert. The
        // move-out date carries its own message.
        _phone.Tap(subPage.CommitCommand);
        _phone.WaitForOutput(mark, "[Alert] There are validation errors. Please fix them before closing.");
        Assert.Equal("Please choose a date.", _phone.OnMain(() => subModel.Tenant.DateMoveOut.FirstError));
        Set(subModel.Tenant.FirstName, "Sam");
        Set(subModel.Tenant.LastName, "Citizen");
        Set(subModel.Tenant.DOB, new DateTime(1999, 9, 9));
        Set(subModel.Tenant.DateMoveOut, new DateTime(2026, 12, 1));
        // IsLegalTenant is set on the sub-form model, not on its Tenant.
        Set(subModel.IsLegalTenant, new PickerItem(2, "No"));
        _phone.Tap(subPage.CommitCommand);
        // The member reaches the list after the tap has returned to the main form, so the count is
        // waited for rather than checked at once.
        _phone.WaitFor(() => model.AllHouseholdMembers.Value.Count == 1, "the member in the list");
        Set(model.IAgree, true);

        // Answer 2 keeps the draft after sending, and the last line of the test reads it back.
        var reference = Submit(page, "2");

        var sent = File.ReadAllText(Path.Combine(_phone.SubmissionsFolder, reference, "RemoveHouseholdMember.json"));
        Assert.Contains("\"FirstName\":\"Sam\",\"LastName\":\"Citizen\"", sent);
        // Dates are sent as yyyy-MM-dd with no time part.
        Assert.Contains("\"DateMoveOut\":\"2026-12-01\"", sent);
        // Saved for later: the next opening shows the answers.
        Assert.Equal("Sam", (await new FileService().LoadModel<RemoveHouseholdMemberModel>()).AllHouseholdMembers.Value.Single().FirstName.Value);
    }

    [Fact]
    public async Task UpdateContactDetailsNeedsADetailToUpdateAndSendsIt()
    {
        await new FileService().DeleteModel<UpdateContactDetailsModel>();
        var page = Open<PublicHousingPageModel>("Services", "Update your contact details");
        var form = page.Form;
        var model = (UpdateContactDetailsModel)form.Model;
        Set(model.ApplicantType, model.TenantTypes[1]);
        Set(model.RentalAgreementNumber, "100200300");
        FillContact(model, model.Tenant, model.HowToContact);
        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);
        Set(model.IAgree, true);

        var mark = _phone.Output.Length;
        // No detail was chosen to update, so commit fails on page 3. The model's own error is both
        // its FirstError and the text of its message label.
        _phone.Tap(page.CommitCommand);
        _phone.WaitForOutput(mark, "There is a problem on page 3 - Contact Details.");
        Assert.Equal("Please choose at least one item to update", model.FirstError);
        Assert.Equal("Please choose at least one item to update", Message(model));

        // The chosen detail becomes required.
        Set(model.IsUpdateEmailAddress, true);
        // With email chosen but left blank, commit still fails on the same page. Setting the
        // address then lets the submit through.
        mark = _phone.Output.Length;
        _phone.Tap(page.CommitCommand);
        _phone.WaitForOutput(mark, "There is a problem on page 3 - Contact Details.");
        Set(model.UpdatedTenant.Email, "jo@example.com");

        var reference = Submit(page, "1");

        // The updated email is sent as NewEmail.
        Assert.Contains("\"NewEmail\":\"jo@example.com\"", File.ReadAllText(Path.Combine(_phone.SubmissionsFolder, reference, "UpdateDetails.json")));
    }

    [Fact]
    public async Task AwayNoticeNeedsToNotBeforeFromAndIsSent()
    {
        await new FileService().DeleteModel<NotifyAwayModel>();
        var mark = _phone.Output.Length;
        var page = Open<PublicHousingPageModel>("Services", "Tell us if you'll be away");
        _phone.WaitForOutput(mark, "[Alert] Use this form to notify us when you are going away from your home.");
        var model = (NotifyAwayModel)page.Form.Model;

        Set(model.FromDate, new DateTime(2027, 2, 10));
        Set(model.ToDate, new DateTime(2027, 2, 1));
        // To before From and no reason chosen: Next leaves page 0 marked with an error.
        _phone.Tap(page.NextCommand);
        Assert.True(_phone.OnMain(() => page.Form.Pages[0].HasError));
        // Every entry of the page shows its message, not only the first that fails.
        Assert.Equal("To date must be after the From date.", model.ToDate.FirstError);
        Assert.Equal("Reason can't be blank.", model.Reason.FirstError);
        Set(model.ToDate, new DateTime(2027, 3, 1));
        Set(model.Reason, model.Reasons[2]);

        Set(model.TemporaryAddress, "3 Beach Road, Noosa");
        // Clearing the one number given shows the message at once; the mobile alone will do.
        Set(model.TemporaryTenant.AlternativeContactNumber, "0412");
        // The message is looked up on TemporaryTenant, the person whose rule covers both numbers,
        // not on the number's own entry.
        Set(model.TemporaryTenant.AlternativeContactNumber, "");
        Assert.Equal("Please enter at least one phone number", Message(model.TemporaryTenant));
        Set(model.TemporaryTenant.AlternativeContactNumber, "0412 345 678");
        Set(model.ContactPersonName, "Pat Citizen");
        Set(model.ContactPersonDOB, new DateTime(1970, 1, 1));
        Set(model.ContactPersonAddress, "5 Queen Street");
        Set(model.ContactPersonPhone, "07 3000 1111");
        Set(model.RentalAgreementNumber, "100200300");
        FillContact(model, model.Tenant, model.HowToContact);
        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);
        Set(model.IAgree, true);

        var reference = Submit(page, "1");

        var sent = File.ReadAllText(Path.Combine(_phone.SubmissionsFolder, reference, "Absence.json"));
        // Reasons[2] is sent as ReasonId 4, and both dates are sent as yyyy-MM-dd.
        Assert.Contains("\"From\":\"2027-02-10\",\"To\":\"2027-03-01\",\"ReasonId\":4", sent);
        Assert.Contains("\"PhoneNumberDuringAbsence\":\"0412 345 678\"", sent);
    }

    [Fact]
    public async Task QuestionTopicsOneAndTwoShowTheirCrisisAlertsAlsoOnARestoredDraft()
    {
        await new FileService().DeleteModel<AskUsAQuestionModel>();
        var page = Open<ContactUsPageModel>("Contacts", "Ask us a question");
        var model = (AskUsAQuestionModel)page.Form.Model;

        // A crisis notice can first show two seconds after the form opens.
        Thread.Sleep(2100);
        // mark is taken after the pause, so the wait sees only the alert for this change of topic.
        // Topic 3 is then set with no alert checked.
        var mark = _phone.Output.Length;
        Set(model.EnquiryTopic, model.EnquiryTopics[1]);
        _phone.WaitForOutput(mark, "[Alert] If you are experiencing domestic and family violence");
        Set(model.EnquiryTopic, model.EnquiryTopics[3]);

        // Saved for later, then opened again from its file.
        _phone.Answer("1");
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is ContactUsPage, "the menu");
        page = Open<ContactUsPageModel>("Contacts", "Ask us a question");
        model = (AskUsAQuestionModel)page.Form.Model;
        // The restored topic is the item with Id 3, set above from EnquiryTopics[3].
        Assert.Equal(3, model.EnquiryTopic.Value.Id);
        // The same pause as on first opening, so topic 2's alert is free to show on the restored
        // draft.
        Thread.Sleep(2100);
        mark = _phone.Output.Length;
        Set(model.EnquiryTopic, model.EnquiryTopics[2]);
        _phone.WaitForOutput(mark, "[Alert] If you are homeless or at risk of homelessness");

        Set(model.ApplicantType, model.TenantTypes[1]);
        Set(model.RentalAgreementNumber, "100200300");
        FillContact(model, model.Tenant, model.HowToContact);
        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);
        Set(model.Enquiry, "When is my next inspection?");
        Set(model.IAgree, true);

        var reference = Submit(page, "1");

        // The question is sent as the AssistanceRequest request.
        Assert.Contains("\"Enquiry\":\"When is my next inspection?\"", File.ReadAllText(Path.Combine(_phone.SubmissionsFolder, reference, "AssistanceRequest.json")));
    }

    [Fact]
    public async Task CloseSavesOrDeletesTheDraftAndSleepSavesTheOpenForm()
    {
        await new FileService().DeleteModel<NotifyAwayModel>();
        var page = Open<PublicHousingPageModel>("Services", "Tell us if you'll be away");
        Set(((NotifyAwayModel)page.Form.Model).TemporaryAddress, "Saved address");
        var lease = Path.Combine(Phone.DataFolder, "draft-lease.pdf");
        // 1500 zero bytes, so the size shown after the form is restored can be checked exactly.
        File.WriteAllBytes(lease, new byte[1500]);
        _phone.Answer("1", lease);
        _phone.Tap(page.Form.Pages.SelectMany(p => p.Entries).OfType<AttachmentEntry>().Single().AddAttachmentCommand);
        _phone.WaitFor(() => page.Form.Model.Attachments.Count == 1, "the attachment");
        // Answer 1 at close keeps the draft together with its attachment.
        _phone.Answer("1");
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");

        page = Open<PublicHousingPageModel>("Services", "Tell us if you'll be away");
        var model = (NotifyAwayModel)page.Form.Model;
        Assert.Equal("Saved address", model.TemporaryAddress.Value);
        // The attachment comes back with its file name as Title and a FileSize of 1500.
        Assert.Equal(("draft-lease.pdf", 1500L), _phone.OnMain(() => (model.Attachments.Single().Title, model.Attachments.Single().FileSize.Value)));
        // The restored form shows its answers in its entries.
        Assert.Contains(_phone.OnMain(() => Descendants(_phone.TopPage).OfType<PublicHousingApp.Controls.Controls.EditControls.MaterialEntry>().Select(e => e.Text).ToList()), t => t == "Saved address");

        Set(model.TemporaryAddress, "Asleep address");
        _phone.Host.Sleep();
        // Sleep writes the open form to NotifyAwayModel/questionnaire.json in the data folder, and
        // the wait reads the file until the new text is there.
        _phone.WaitFor(() => File.ReadAllText(Path.Combine(Phone.DataFolder, "NotifyAwayModel", "questionnaire.json")).Contains("Asleep address"), "the form saved on sleep");

        // Answer 2 at close deletes the draft, so loading gives null.
        _phone.Answer("2");
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");
        Assert.Null(await new FileService().LoadModel<NotifyAwayModel>());

        // A closed form no longer saves when the app sleeps.
        _phone.Host.Resume();
        _phone.Host.Sleep();
        // With nothing to wait for, a fixed pause gives a late save time to happen before checking
        // that the draft is still gone.
        Thread.Sleep(300);
        Assert.Null(await new FileService().LoadModel<NotifyAwayModel>());
    }

    [Fact]
    public async Task AttachmentsArePickedWithTheirSizeRefusedOverTenMegabytesAndDeletedAfterAsking()
    {
        await new FileService().DeleteModel<NotifyAwayModel>();
        var page = Open<PublicHousingPageModel>("Services", "Tell us if you'll be away");
        var model = (NotifyAwayModel)page.Form.Model;
        var add = page.Form.Pages.SelectMany(p => p.Entries).OfType<AttachmentEntry>().Single().AddAttachmentCommand;
        // Writes a zero-filled file of the given size into the data folder. System.IO.File is
        // spelled out because this local function hides the File class.
        string File(string name, int bytes)
        {
            var path = Path.Combine(Phone.DataFolder, name);
            System.IO.File.WriteAllBytes(path, new byte[bytes]);
            return path;
        }

        // Sheet options 1, 2 and 3 each take the given path: the document, the photo, and the
        // photo taken.
        _phone.Answer("1", File("lease.pdf", 2000));
        _phone.Tap(add);
        _phone.WaitFor(() => model.Attachments.Count == 1, "the document");
        _phone.Answer("2", File("photo.jpg", 3000));
        _phone.Tap(add);
        _phone.WaitFor(() => model.Attachments.Count == 2, "the photo");
        _phone.Answer("3", File("camera.jpg", 4000));
        _phone.Tap(add);
        _phone.WaitFor(() => model.Attachments.Count == 3, "the photo taken");
        Assert.Equal(new long[] { 2000, 3000, 4000 }, _phone.OnMain(() => model.Attachments.Select(a => a.FileSize.Value).ToArray()));
        Assert.Equal(new[] { "lease.pdf", "photo.jpg", "camera.jpg" }, _phone.OnMain(() => model.Attachments.Select(a => a.Title).ToArray()));

        var mark = _phone.Output.Length;
        // 11 × 1,048,576 bytes is reported as 11.0MB, so MB here means 1,048,576 bytes. The file
        // fails the single-file limit.
        _phone.Answer("1", File("big.pdf", 11 * 1048576));
        _phone.Tap(add);
        _phone.WaitForOutput(mark, "[Alert] Size of attachment must be less than 10 MB\nThis file is 11.0MB.");
        // 10,485,760 bytes alone is not refused by the single-file check, but with the 9,000 bytes
        // already attached the total is 10,494,760. Both sizes are shown rounded to 10.0MB.
        _phone.Answer("1", File("full.pdf", 10 * 1048576));
        _phone.Tap(add);
        _phone.WaitForOutput(mark, "Total size of all attachments must be less than 10 MB\nThis file is 10.0MB and the total (including this file) is 10.0MB.");
        // A file too big alone gets its own message only.
        Assert.DoesNotContain("11.0MB and the total", _phone.Output.Since(mark));
        // Neither refused file was added, so the three earlier attachments remain.
        Assert.Equal(3, _phone.OnMain(() => model.Attachments.Count));

        // The list tells of each change once, however many files came before.
        var told = 0;
        // Counts only the PropertyChanged events for Attachments, so one confirmed delete must
        // bring it to exactly one.
        _phone.OnMain(() => model.PropertyChanged += (sender, args) => told += args.PropertyName == nameof(model.Attachments) ? 1 : 0);

        // Answer 2 declines the first delete, then answer 1 confirms the second, and only the
        // confirmed one removes an item.
        _phone.Answer("2");
        _phone.Tap(model.Attachments[0].DeleteCommand);
        _phone.WaitForOutput(mark, "[Confirm] Are you sure you want to remove this attachment?");
        _phone.Answer("1");
        _phone.Tap(model.Attachments[0].DeleteCommand);
        _phone.WaitFor(() => model.Attachments.Count == 2, "the attachment deleted");
        Assert.Equal(1, told);

        _phone.Answer("2");
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");
    }

    [Fact]
    public async Task EditControlsShowOnlyTheValidatableBoundNowAndADateWithoutOne()
    {
        // Each control is bound to one validatable and then rebound to a new one. Changing the
        // first objects afterwards must reach none of the controls, so they no longer follow the
        // old ones.
        _phone.OnMain(() =>
        {
            var first = new PublicHousingApp.Validation.ValidatableObject<string>();
            var firstDate = new PublicHousingApp.Validation.ValidatableObject<DateTime?>();
            var firstSwitch = new PublicHousingApp.Validation.ValidatableObject<bool>();
            var entry = new PublicHousingApp.Controls.Controls.EditControls.MaterialEntry { ValidatableObject = first };
            var editor = new PublicHousingApp.Controls.Controls.EditControls.MaterialEditor { ValidatableObject = first };
            var date = new PublicHousingApp.Controls.Controls.EditControls.MaterialDatePicker { ValidatableObject = firstDate };
            var toggle = new PublicHousingApp.Controls.Controls.EditControls.SwitchView { ValidatableObject = firstSwitch };
            entry.ValidatableObject = new();
            editor.ValidatableObject = new();
            date.ValidatableObject = new();
            toggle.ValidatableObject = new();

            first.Value = "old";
            firstDate.Value = new DateTime(2027, 1, 1);
            firstSwitch.Value = true;
            Assert.Null(entry.ValidatableObject.Value);
            Assert.Null(editor.ValidatableObject.Value);
            Assert.Null(date.Date);
            Assert.False(Descendants(toggle).OfType<Switch>().Single().IsToggled);

            // A date picker given a Date but no validatable shows its EntryField at full opacity.
            var plain = new PublicHousingApp.Controls.Controls.EditControls.MaterialDatePicker { Date = new DateTime(2027, 1, 1) };
            Assert.Equal(1, plain.FindByName<DatePicker>("EntryField").Opacity);

            // A suggestion with no text to show matches nothing.
            var suggestions = new PublicHousingApp.Controls.Controls.EditControls.MaterialAutoComplete { DisplayPropertyName = nameof(PickerItem.Name) };
            // The item with a null Name is skipped, and "spring" finds "Spring Hill", so the match
            // ignores case.
            Assert.Equal(2, ((PickerItem)Assert.Single(suggestions.FilterSuggestions(new[] { new PickerItem(1, null), new PickerItem(2, "Spring Hill") }, "spring"))).Id);
        });

        // A page model that no tab holds is none.
        Assert.Null(await _phone.OnMain(() => new PublicHousingApp.Controls.Controls.FreshBottomTabbedNavigationController().SwitchSelectedRootPageModel<HomePageModel>()));
    }
}
