/*
 * Unit tests of the app's model rules, run without the phone host. They cover validation of a
 * person, of away dates and of the household member list, edits to a form's page list, conversion
 * between plain and validatable models, and message delivery by type. FileServiceTests points
 * XDG_DATA_HOME at a new temporary folder for each test and restores the earlier value on Dispose.
 * Each of its tests therefore starts with nothing saved.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.DataServices;
using PublicHousingApp.Messages;
using PublicHousingApp.Models;
using TinyMessenger;

namespace PublicHousingApp.Tests;

public class CoreRulesTests
{
    [Fact]
    public void PersonNeedsNamesOnePhoneNumberAndNoFutureBirthDate()
    {
        var person = new ValidatablePerson();
        // Required as its form entry makes it.
        person.FirstName.IsRequired = true;
        // With no value, the required first name fails and its first error is the blank-name
        // message. A value of "Jo" then lets it pass.
        Assert.False(person.FirstName.Validate());
        Assert.Equal("First name can't be blank.", person.FirstName.FirstError);
        person.FirstName.Value = "Jo";
        Assert.True(person.FirstName.Validate());

        // A name is only required where its entry is required.
        Assert.True(person.LastName.Validate());

        // Only the first name has a value and no phone number is given, so the person as a whole
        // fails on its own rule across both numbers. Giving just the alternative number is enough
        // to pass.
        Assert.False(person.Validate());
        Assert.Equal("Please enter at least one phone number", person.FirstError);
        person.AlternativeContactNumber.Value = "0412 345 678";
        Assert.True(person.Validate());
        // A main number of five digits fails its own check, even though the person as a whole
        // passed a moment before.
        person.MainContactNumber.Value = "12345";
        Assert.False(person.MainContactNumber.Validate());

        person.DOB.IsRequired = true;
        // Tomorrow fails as a future date. Errors is searched rather than FirstError, so this
        // message need not come first among the date's errors.
        person.DOB.Value = DateTime.Today.AddDays(1);
        Assert.False(person.DOB.Validate());
        Assert.Contains("Date of Birth must not be in the future.", person.DOB.Errors);
        person.DOB.Value = new DateTime(1980, 5, 17);
        Assert.True(person.DOB.Validate());

        // A hidden entry's value is disabled and always passes.
        person.DOB.Value = null;
        person.DOB.IsDisabled = true;
        Assert.True(person.DOB.Validate());
    }

    [Fact]
    public void AwayToDateMayNotBeBeforeFromDate()
    {
        // A To date of 10 January against a From of 10 January passes, while 9 January fails. Only
        // a To date strictly earlier than the From date is refused.
        var model = new NotifyAwayModel();
        model.FromDate.Value = new DateTime(2027, 1, 10);
        model.ToDate.Value = new DateTime(2027, 1, 9);
        Assert.False(model.ToDate.Validate());
        Assert.Equal("To date must be after the From date.", model.ToDate.FirstError);

        model.ToDate.Value = new DateTime(2027, 1, 10);
        Assert.True(model.ToDate.Validate());
    }

    [Fact]
    public void HouseholdMemberListMustHoldAMemberAndTakesAReturnedMemberOnce()
    {
        var model = new AddHouseholdMemberModel();
        // A new model's empty member list fails with the add-a-member message.
        Assert.False(model.AllHouseholdMembers.Validate());
        Assert.Equal("Please add at least one household member", model.AllHouseholdMembers.FirstError);

        var subForm = new AddHouseholdMemberAddMemberModel();
        subForm.Tenant.FirstName.Value = "Alex";
        // The same sub-form is returned twice, yet the list holds one member afterwards, so a
        // member already in the list is not added again.
        model.HandleReverseInit(subForm);
        model.HandleReverseInit(subForm);

        Assert.Single(model.AllHouseholdMembers.Value);
        // A required value with no rule of its own must still be given, as the sub-form asks.
        var origin = model.AllHouseholdMembers.Value[0].IndigenousOrigin;
        origin.IsRequired = true;
        Assert.False(origin.Validate());
        // An item with Id -1 and a blank name still fails the required check, as the unset value
        // did. An item with Id 2 passes.
        origin.Value = new PickerItem(-1, " ");
        Assert.False(origin.Validate());
        origin.Value = new PickerItem(2, "Aboriginal");
        Assert.True(origin.Validate());
        // The added member carries a delete command, and the list is valid once it holds a member.
        Assert.NotNull(model.AllHouseholdMembers.Value[0].DeleteCommand);
        Assert.True(model.AllHouseholdMembers.IsValid);

        // The list's rule is set up once, however often its members change.
        var question = new AskUsAQuestionModel(null);
        // Two returns and then a clear: Errors must hold the message exactly once. Two copies
        // would mean a rule was added on each change.
        question.HandleReverseInit(subForm);
        question.HandleReverseInit(new AddHouseholdMemberAddMemberModel());
        question.AllHouseholdMembers.Value.Clear();
        Assert.Equal(new[] { "Please add at least one household member" }, question.AllHouseholdMembers.Errors);
    }

    [Fact]
    public void FormPagesCanBeRemovedAndCleared()
    {
        // The form wraps any model, and Pages is given a new empty list. Adding, removing,
        // re-adding and clearing the same page must all go through and leave the list empty.
        var form = new PublicHousingApp.Shared.Classes.ApplicationForms.ApplicationForm(new NotifyAwayModel()) { Pages = new() };
        var page = new PublicHousingApp.Shared.Classes.ApplicationForms.ApplicationPage();
        form.Pages.Add(page);
        form.Pages.Remove(page);
        form.Pages.Add(page);
        form.Pages.Clear();
        Assert.Empty(form.Pages);
    }

    /// <summary>
    /// PlainMember and CheckedMember match property for property: string against
    /// ValidatableObject&lt;string&gt;, List against ObservableCollection, and an array of each
    /// type. PlainName keeps only the name and the partner for the way back.
    /// </summary>
    public class PlainMember
    {
        public string Name { get; set; }
        public PlainMember Partner { get; set; }
        public List<PlainMember> Children { get; set; }
        public PlainMember[] Others { get; set; }
    }

    public class PlainName
    {
        public string Name { get; set; }
        public PlainName Partner { get; set; }
    }

    public class CheckedMember
    {
        public PublicHousingApp.Validation.ValidatableObject<string> Name { get; set; }
        public CheckedMember Partner { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<CheckedMember> Children { get; set; }
        public CheckedMember[] Others { get; set; }
    }

    [Fact]
    public void PlainModelsConvertToValidatablesAndBack()
    {
        var plain = new PlainMember { Name = "Jo", Children = new() { new PlainMember { Name = "Alex" } }, Others = new[] { new PlainMember { Name = "Sam" } } };
        // Each string lands in its ValidatableObject's Value, and list and array members are
        // converted one by one into the matching type.
        var converted = PublicHousingApp.Utilities.ValidationExtensions.ConvertToValidatable<CheckedMember>(plain);
        Assert.Equal("Jo", converted.Name.Value);
        Assert.Equal("Alex", Assert.Single(converted.Children).Name.Value);
        Assert.Equal("Sam", Assert.Single(converted.Others).Name.Value);

        converted.Partner = null;
        // Partner is nulled before converting back, yet back.Partner is read without a null check
        // and has a null Name. A null nested validatable therefore comes back as an empty object,
        // not as null.
        var back = PublicHousingApp.Utilities.ValidationExtensions.ConvertFromValidatable<PlainName>(converted);
        Assert.Equal("Jo", back.Name);
        Assert.Null(back.Partner.Name);
    }

    [Fact]
    public void MessengerDeliversAPublishedMessageToEachSubscriberOfItsType()
    {
        var hub = new TinyMessengerHub();
        var received = new List<object>();
        // Only the SleepMessage handler may run for a SleepMessage, so received ends up holding
        // just the sender that was passed in.
        hub.Subscribe<SleepMessage>(message => received.Add(message.Sender));
        hub.Subscribe<OtherMessage>(message => received.Add("other"));

        hub.Publish(new SleepMessage("app"));

        Assert.Equal(new object[] { "app" }, received);
    }

    /// <summary>
    /// A second message type with a null sender, whose subscription must not fire.
    /// </summary>
    class OtherMessage : TinyMessageBase
    {
        public OtherMessage() : base(null)
        {
        }
    }
}

/// <summary>
/// FileService on a data folder of its own.
/// </summary>
public class FileServiceTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the value from before
    /// the test changed it, for Dispose to put back.
    /// </summary>
    readonly string _previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    readonly FileService _files = new();

    public FileServiceTests()
    {
        // xUnit builds a new instance for each test, so each test gets a temporary folder of its
        // own.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
    }

    public void Dispose() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previous);

    [Fact]
    public async Task ModelsAndItemsComeBackAsSaved()
    {
        // Before anything is saved, loading gives null rather than a new model.
        Assert.Null(await _files.LoadModel<NotifyAwayModel>());

        var model = new NotifyAwayModel();
        model.Tenant.FirstName.Value = "Jo";
        // Reasons[2] comes back with Id 4, so an item's place in the list and its Id differ.
        model.Reason.Value = model.Reasons[2];
        model.FromDate.Value = new DateTime(2027, 3, 1);
        // A To date of 1 February against a From date of 1 March is what makes the loaded ToDate
        // fail below.
        model.ToDate.Value = new DateTime(2027, 2, 1);
        await _files.SaveModel(model);

        var loaded = await _files.LoadModel<NotifyAwayModel>();
        Assert.Equal("Jo", loaded.Tenant.FirstName.Value);
        Assert.Equal(4, loaded.Reason.Value.Id);
        Assert.Equal(new DateTime(2027, 3, 1), loaded.FromDate.Value);
        // The rules come back with the model, not from the file.
        Assert.False(loaded.ToDate.Validate());

        // After DeleteModel, loading gives null again.
        await _files.DeleteModel(loaded);
        Assert.Null(await _files.LoadModel<NotifyAwayModel>());

        // SaveItem and LoadItem round-trip any serialisable value under a name given by the
        // caller.
        await _files.SaveItem(new[] { "a", "b" }, "Letters");
        Assert.Equal(new[] { "a", "b" }, await _files.LoadItem<string[]>("Letters"));
    }

    [Fact]
    public async Task SuburbListIsGroupedByNameAndPostcode()
    {
        // A header row and then three rows: two for A 4000 with streets X and Y, and one for A
        // 4001 with Z. Rows that share name and postcode fold into one suburb, whose NamePostCode
        // joins the two with a space.
        await _files.SaveSuburbFile(new MemoryStream("Name,Postcode,Street\nA,4000,X\nA,4000,Y\nA,4001,Z\n"u8.ToArray()));

        var suburbs = await _files.LoadSuburbFile();

        Assert.Equal(new[] { "A 4000", "A 4001" }, suburbs.Select(s => s.NamePostCode));
        Assert.Equal(new[] { "X", "Y" }, suburbs[0].Streets);
    }

    [Fact]
    public async Task EmergencyContactsComeFromTheSavedFileElseTheBuiltInList()
    {
        // With no file saved, the built-in list is used and holds a Call 000 phone entry. Once a
        // file is saved, only its one entry comes back, so the built-in entries are not merged in.
        var builtIn = await _files.LoadEmergencyContactsFile();
        Assert.Contains(builtIn, c => c.Text == "Call 000" && c.Type == "phone" && c.Value == "000");

        await _files.SaveEmergencyContactsFile(new MemoryStream("[{\"Text\":\"Hotline\",\"Type\":\"phone\",\"Value\":\"1800\"}]"u8.ToArray()));
        var saved = await _files.LoadEmergencyContactsFile();
        Assert.Equal("Hotline", Assert.Single(saved).Text);
    }
}
