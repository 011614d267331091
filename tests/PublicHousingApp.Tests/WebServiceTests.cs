/*
 * Calls WebService directly against the test server started by the Phone fixture, which passes the
 * server's address to the app through environment variables. The tests check successful replies
 * and that the server's error text becomes the exception message. They also check that downloaded
 * data is written where FileService reads it back. A fresh FileService does the reading, so the
 * results must pass through the shared data folder.
 */
using PublicHousingApp.Data;
using PublicHousingApp.DataServices;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.Tests;

/// <summary>
/// WebService against the server stand-in, as the app's own services join them.
/// </summary>
[Collection("Phone")]
public class WebServiceTests
{
    readonly Phone _phone;
    readonly WebService _web;

    public WebServiceTests(Phone phone)
    {
        _phone = phone;
        // The WebService is built with its own FileService and writes to the same data folder the
        // app uses.
        _web = new WebService(new FileService());
    }

    [Fact]
    public async Task KnownTenancyGetsItsBarcodeAndBalances()
    {
        // This agreement number and birth date match a tenancy on the server. Both calls below use
        // the same pair.
        var barcode = await _web.Barcode("100200300", new DateTime(1980, 5, 17));
        Assert.Equal("93612345678901234567", barcode.RentalBarcode);
        Assert.Equal("1002003005", barcode.RentalBPayRef);

        var balance = await _web.RentalBalance("100200300", new DateTime(1980, 5, 17));
        Assert.Equal(185.5, balance.Rent);
        Assert.Equal(42.75, balance.RentBalance);
    }

    [Fact]
    public async Task WrongBirthDateOrUnknownAgreementBringsTheServersMessage()
    {
        // ThrowsAnyAsync accepts any exception type, so only the message is checked. The birth
        // date is off by one day.
        var wrongDate = await Assert.ThrowsAnyAsync<Exception>(() => _web.RentalBalance("100200300", new DateTime(1980, 5, 18)));
        Assert.Equal("The date of birth does not match our records for that rental agreement number.", wrongDate.Message);

        var unknown = await Assert.ThrowsAnyAsync<Exception>(() => _web.Barcode("999", new DateTime(1980, 5, 17)));
        Assert.Equal("We could not find a tenancy with that rental agreement number.", unknown.Message);
    }

    [Fact]
    public async Task SubmissionIsKeptWithItsAttachmentAndAnsweredWithAReference()
    {
        var attachment = Path.Combine(Phone.DataFolder, "evidence.pdf");
        await File.WriteAllTextAsync(attachment, "evidence");
        var request = new NotifyAwayRequest
        {
            RentalAgreementNumber = "100200300",
            Tenant = new Person { FirstName = "Jo", LastName = "Citizen" },
            Declaration = true
        };

        // The request is sent with one attached file, which the server is expected to store
        // alongside the request.
        var reply = await _web.NotifyAway(request, new[] { attachment });

        // The reference is the reply's last word without its full stop. For example, a reply
        // ending in "ABC123." gives ABC123, which names the server's folder for this submission.
        var reference = reply.Split(' ').Last().TrimEnd('.');
        Assert.StartsWith("Thank you, we have received your request with 1 attachment.", reply);
        Assert.True(File.Exists(Path.Combine(_phone.SubmissionsFolder, reference, "evidence.pdf")));
        Assert.Contains("\"RentalAgreementNumber\":\"100200300\"", File.ReadAllText(Path.Combine(_phone.SubmissionsFolder, reference, "Absence.json")));

        // Only the declaration changes, so it is the one field the server can report as missing.
        request.Declaration = false;
        var refused = await Assert.ThrowsAnyAsync<Exception>(() => _web.NotifyAway(request, Array.Empty<string>()));
        Assert.Equal("The request is missing: declaration.", refused.Message);
    }

    [Fact]
    public async Task NewerSuburbListAndTheContactsAreSavedThroughTheFileService()
    {
        // With the file removed and an old date stored, the server's list counts as newer and is
        // downloaded.
        File.Delete(Path.Combine(Phone.DataFolder, "suburbs.csv"));
        Settings.SuburbsFileDate = new DateTime(2018, 7, 18);

        await _web.GetSuburbValidationFile();
        var suburbs = await new FileService().LoadSuburbFile();
        Assert.Contains(suburbs, s => s.NamePostCode == "WOOLLOONGABBA 4102" && s.Streets.Contains("LOGAN ROAD"));
        var savedDate = Settings.SuburbsFileDate;
        Assert.True(savedDate > new DateTime(2018, 7, 18));

        // Nothing newer: the list and its date stay.
        await _web.GetSuburbValidationFile();
        Assert.Equal(savedDate, Settings.SuburbsFileDate);

        // The contacts are downloaded into the data folder and read back with a new FileService.
        await _web.GetEmergencyContacts();
        var contacts = await new FileService().LoadEmergencyContactsFile();
        Assert.Contains(contacts, c => c.Text == "DVConnect" && c.Value == "1800811811");
    }
}
