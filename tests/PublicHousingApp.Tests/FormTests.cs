using PublicHousingApp.Classes;
using PublicHousingApp.DataServices;
using PublicHousingApp.Models;
using PublicHousingApp.PageModels;
using PublicHousingApp.Pages;
using PublicHousingApp.Shared.Classes.ApplicationForms;

namespace PublicHousingApp.Tests;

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
        _phone.OnMain(() => menu.GetType().GetProperty("SelectedMenuListItem").SetValue(menu,
            ((MenuListItem[])menu.GetType().GetProperty("Items").GetValue(menu)).Single(i => i.Text == row)));
        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, $"the form {row}");
        return _phone.TopModel<ApplicationFormPageModel>();
    }

    void Set<T>(PublicHousingApp.Validation.ValidatableObject<T> validatable, T value) => _phone.OnMain(() => validatable.Value = value);

    ButtonEntry Button(ApplicationForm form, string text) =>
        form.Pages.SelectMany(p => p.Entries).OfType<ButtonEntry>().Single(b => b.Text == text);

    /// <summary>
    /// Submit, with the answer to "Save?" typed: 1 don't save, 2 save for later.
    /// </summary>
    string Submit(ApplicationFormPageModel page, string saveAnswer)
    {
        var mark = _phone.Output.Length;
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
        Set(tenant.FirstName, "Jo");
        Set(tenant.LastName, "Citizen");
        Set(tenant.DOB, new DateTime(1980, 5, 17));
        Set(tenant.MainContactNumber, "07 3000 0000");
    }

    void FillAddress(ValidatableAddress address)
    {
        Set(address.SuburbPostcode, "SPRING HILL 4000");
        Set(address.Street, "WICKHAM TERRACE");
        Set(address.UnitStreetNo, "12");
    }

    [Fact]
    public async Task AddHouseholdMemberFormIsSentWithItsMemberAndAttachment()
    {
        await new FileService().DeleteModel<AddHouseholdMemberModel>();
        var mark = _phone.Output.Length;
        var page = Open<PublicHousingPageModel>("Services", "Add household member");
        _phone.WaitForOutput(mark, "[Alert] Use this form to let us know who has moved into your property.");
        var form = page.Form;
        var model = (AddHouseholdMemberModel)form.Model;
        Assert.Equal(new[] { "Details", "Address", "New person", "Attach", "Confirm" }, form.Pages.Select(p => p.Title));

        Set(model.RentalAgreementNumber, "100200300");
        FillTenant(model.Tenant);
        Set(model.HowToContact, model.HowCanConnect[2]);
        _phone.Tap(page.NextCommand);
        Assert.Equal(1, _phone.OnMain(() => page.SelectedPageIndex));
        Assert.True(_phone.OnMain(() => form.Pages[0].IsComplete));

        // Submitting with the address missing reports that page and selects it.
        _phone.Tap(page.NextCommand);
        mark = _phone.Output.Length;
        _phone.Tap(page.CommitCommand);
        _phone.WaitForOutput(mark, "[Alert] Validation Error: There is a problem on page 2 - Address.");
        Assert.Equal(1, _phone.OnMain(() => page.SelectedPageIndex));

        FillAddress(model.PropertyAddress);
        Set(model.IsPostalAddressSameAsPropertyAddress, true);

        // The member sub-form opens inside the form and its Ok returns the member to the list.
        _phone.Tap(Button(form, "Add household member").Command);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form != form, "the member sub-form");
        var subPage = _phone.TopModel<ApplicationFormPageModel>();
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
        _phone.Tap(subPage.CommitCommand);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form == form, "the form again");
        Assert.Equal("Alex Citizen", _phone.OnMain(() => Assert.Single(model.AllHouseholdMembers.Value).FullName));

        // A tap on the member reopens it in the sub-form.
        var cellTap = _phone.OnMain(() => Descendants(_phone.TopPage).OfType<PublicHousingApp.Controls.Cells.AddMemberCell>().Single()
            .GestureRecognizers.OfType<TapGestureRecognizer>().First(t => t.Command != null).Command);
        _phone.Tap(cellTap);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form != form, "the member reopened");
        var reopened = _phone.TopModel<ApplicationFormPageModel>();
        Assert.Same(member, ((AddHouseholdMemberAddMemberModel)reopened.Form.Model).Tenant);
        _phone.Answer("1");
        _phone.Tap(reopened.CloseCommand);
        _phone.WaitFor(() => _phone.TopModel<ApplicationFormPageModel>()?.Form == form, "the form again");

        // Deleting asks first; declining keeps the member.
        mark = _phone.Output.Length;
        _phone.Answer("2");
        _phone.Tap(member.DeleteCommand);
        _phone.WaitForOutput(mark, "[Confirm] Are you sure you want to remove 'Alex Citizen' from the application?");
        Assert.Single(_phone.OnMain(() => model.AllHouseholdMembers.Value));

        var evidence = Path.Combine(Phone.DataFolder, "payslip.pdf");
        await File.WriteAllTextAsync(evidence, "payslip");
        _phone.OnMain(() => model.Attachments.Add(new ValidatableFile { FileName = evidence, FileSize = new() { Value = 7 } }));
        Set(model.IAgree, true);

        var reference = Submit(page, "1");

        var folder = Path.Combine(_phone.SubmissionsFolder, reference);
        Assert.Contains("\"FirstName\":\"Alex\"", File.ReadAllText(Path.Combine(folder, "AddHouseholdMember.json")));
        Assert.True(File.Exists(Path.Combine(folder, "payslip.pdf")));
        Assert.Null(await new FileService().LoadModel<AddHouseholdMemberModel>());

        // Back at the menu, which opens a form again.
        Assert.IsType<PublicHousingPage>(_phone.TopPage);
        var again = Open<PublicHousingPageModel>("Services", "Add household member");
        Assert.NotSame(form, again.Form);
        _phone.Answer("2");
        _phone.Tap(again.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");
    }

    static IEnumerable<Element> Descendants(Element element) =>
        element.LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
}
