// Stand-in for the department's self-service and bond-loan servers, which can't be had here. It
// answers the addresses that the app's UrlConfiguration builds (paths as built, double slash
// included) from the tenancies in tenancies.json: barcodes and balances for a known agreement
// number with its date of birth, an error message otherwise; submissions are checked for their
// required fields, kept with their attachments under the submissions folder, and answered with a
// reference number; the suburb list is sent when it is newer than the date asked for.
// Start: dotnet run --project stubs/SelfServiceServer -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SelfServiceServer;

public record Tenancy(string RentalAgreementNumber, DateTime DateOfBirth, string FirstName, string Surname,
    double Rent, double RentBalance, double MaintenanceBalance,
    string RentalBarcode, string RentalBarcodeSubtext, string RentalBPayBiller, string RentalBPayRef,
    string MaintenanceBarcode, string MaintenanceBarcodeSubtext, string MaintenanceBPayBiller, string MaintenanceBPayRef);

public static class Program
{
    static readonly string[] SubmissionCodes = { "AddHouseholdMember", "RemoveHouseholdMember", "Absence", "AssistanceRequest", "UpdateDetails" };

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var dataFolder = AppContext.BaseDirectory;
        var tenancies = JsonSerializer.Deserialize<Tenancy[]>(File.ReadAllText(Path.Combine(dataFolder, "tenancies.json")));
        var suburbFile = Path.Combine(dataFolder, "suburbs.csv");
        var submissionsFolder = app.Configuration["submissions"] ?? Path.Combine(dataFolder, "submissions");
        var submissionCount = 0;

        // The app builds its self-service addresses with a double slash after the host.
        app.Use((context, next) =>
        {
            context.Request.Path = new PathString(context.Request.Path.Value.Replace("//", "/"));
            return next();
        });
        app.UseRouting();

        app.MapGet("/api/SelfService/RentalPaymentBarcode", (string rentalAgreementNumber, string dateOfBirth) =>
            Find(tenancies, rentalAgreementNumber, dateOfBirth, t => new
            {
                Details = new
                {
                    t.RentalAgreementNumber,
                    t.RentalBarcode, t.RentalBarcodeSubtext, t.RentalBPayBiller, t.RentalBPayRef,
                    t.MaintenanceBarcode, t.MaintenanceBarcodeSubtext, t.MaintenanceBPayBiller, t.MaintenanceBPayRef
                }
            }));

        app.MapGet("/api/SelfService/RentBalance", (string rentalAgreementNumber, string dateOfBirth) =>
            Find(tenancies, rentalAgreementNumber, dateOfBirth, t => new { t.Rent, t.RentBalance, t.MaintenanceBalance }));

        app.MapGet("/api/SelfService/GetEmergencyContactsV3", () =>
            Results.Text(File.ReadAllText(Path.Combine(dataFolder, "contacts.json")), "application/json"));

        app.MapGet("/api/V1/SuburbValidation/GetCSV", (HttpContext context, string queryDate) =>
        {
            var fileDate = File.GetLastWriteTimeUtc(suburbFile);
            if (DateTime.TryParse(queryDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var asked) && fileDate <= asked)
                return Results.NoContent();
            context.Response.GetTypedHeaders().LastModified = fileDate;
            return Results.File(File.ReadAllBytes(suburbFile), "text/csv");
        });

        app.MapPost("/api/V2/Mobile/{code}", async (HttpRequest request, string code) =>
        {
            if (!SubmissionCodes.Contains(code))
                return Results.NotFound(new { ErrorMessage = $"Unknown request {code}." });

            string json;
            var files = new List<IFormFile>();
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                json = form["request"];
                files.AddRange(form.Files);
            }
            else
            {
                json = await new StreamReader(request.Body).ReadToEndAsync();
            }

            var body = json == null ? null : JsonNode.Parse(json);
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace((string)body?["RentalAgreementNumber"])) missing.Add("rental agreement number");
            if (string.IsNullOrWhiteSpace((string)body?["Tenant"]?["FirstName"])) missing.Add("first name");
            if (string.IsNullOrWhiteSpace((string)body?["Tenant"]?["LastName"])) missing.Add("last name");
            if (body?["Declaration"]?.GetValue<bool>() != true) missing.Add("declaration");
            if (missing.Any())
                return Results.BadRequest(new { ErrorMessage = $"The request is missing: {string.Join(", ", missing)}." });

            var reference = $"SS{DateTime.UtcNow:yyMMdd}-{Interlocked.Increment(ref submissionCount):D4}";
            var folder = Path.Combine(submissionsFolder, reference);
            Directory.CreateDirectory(folder);
            await File.WriteAllTextAsync(Path.Combine(folder, code + ".json"), json);
            foreach (var file in files)
            {
                await using var stream = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName)));
                await file.CopyToAsync(stream);
            }

            var attached = files.Count == 0 ? "" : $" with {files.Count} attachment{(files.Count == 1 ? "" : "s")}";
            return Results.Ok(new { Details = $"Thank you, we have received your request{attached}. Your reference number is {reference}." });
        });

        return app;
    }

    static IResult Find(Tenancy[] tenancies, string rentalAgreementNumber, string dateOfBirth, Func<Tenancy, object> answer)
    {
        var tenancy = tenancies.FirstOrDefault(t => t.RentalAgreementNumber == rentalAgreementNumber?.Trim());
        if (tenancy == null)
            return Results.Ok(new { ErrorMessage = "We could not find a tenancy with that rental agreement number." });
        if (!DateTime.TryParse(dateOfBirth, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dob) || dob.Date != tenancy.DateOfBirth.Date)
            return Results.Ok(new { ErrorMessage = "The date of birth does not match our records for that rental agreement number." });
        return Results.Ok(answer(tenancy));
    }
}
