/*
 * Every call goes through Send, which stamps the user agent and throws HttpRequestException on a
 * failed status. Account lookups are GETs whose query carries the rental agreement number and
 * birth date. Their JSON answers then pass through Checked, which throws on a null body or a set
 * ErrorMessage. Form submissions are POSTed by Submit, and the suburb and emergency contact lists
 * are streamed straight to IFileService. One static HttpClient serves every instance.
 */
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using PublicHousingApp.Data;
using PublicHousingApp.Utilities;
using static PublicHousingApp.Utilities.UrlConfiguration;

namespace PublicHousingApp.Services
{
	/// <summary>
	/// The department's self-service and bond loan APIs over HTTP, with JSON bodies. A result whose
	/// ErrorMessage is set, or a failed status, becomes an exception with the server's message.
	/// </summary>
	public class WebService : IWebService
	{
		/// <summary>
		/// The user agent is added to each request in Send rather than to this shared client.
		/// </summary>
		static readonly HttpClient Client = new HttpClient();

		readonly IFileService _fileService;

		public WebService(IFileService fileService)
		{
			_fileService = fileService;
		}

		public async Task<BarcodeDetail> Barcode(string arn, DateTime dob)
		{
			// Checked has already thrown on an error answer, but Details can still be null if the
			// server left it out.
			var result = await Get<GetBarcodeResult>(GetBLBSSelfServiceApi(BLBSSelfServiceCode.RentalPaymentBarcode) + AccountQuery(arn, dob));
			return result.Details;
		}

		public Task<RentalBalanceResult> RentalBalance(string arn, DateTime dob) =>
			Get<RentalBalanceResult>(GetBLBSSelfServiceApi(BLBSSelfServiceCode.RentBalance) + AccountQuery(arn, dob));

		public Task<string> RequestAssistance(AssistanceRequest request) =>
			Submit(HousingSelfServiceCode.AssistanceRequest, request, null);

		public Task<string> AddHouseholdMember(AddHouseholdMemberRequest request, IEnumerable<string> attachments) =>
			Submit(HousingSelfServiceCode.AddHouseholdMember, request, attachments);

		public Task<string> RemoveHouseholdMember(RemoveHouseholdMemberRequest request, IEnumerable<string> attachments) =>
			Submit(HousingSelfServiceCode.RemoveHouseholdMember, request, attachments);

		public Task<string> NotifyAway(NotifyAwayRequest request, IEnumerable<string> attachments) =>
			Submit(HousingSelfServiceCode.Absence, request, attachments);

		public Task<string> UpdateDetails(UpdateDetailsRequest request) =>
			Submit(HousingSelfServiceCode.UpdateDetails, request, null);

		/// <summary>
		/// The server sends the list only when it is newer than the one saved; then the saved date
		/// moves on to the list's date.
		/// </summary>
		public async Task GetSuburbValidationFile()
		{
			using var response = await Send(new HttpRequestMessage(HttpMethod.Get, GetSuburbFileApi(Settings.SuburbsFileDate)));
			// No Content leaves both the saved file and the saved date unchanged.
			if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
				return;

			await _fileService.SaveSuburbFile(await response.Content.ReadAsStreamAsync());
			// The date comes from Last-Modified, or the current UTC time if that header is absent.
			// It is set only after the file is saved, so a failed save keeps the old date and the
			// next call downloads again.
			Settings.SuburbsFileDate = response.Content.Headers.LastModified?.UtcDateTime ?? DateTime.UtcNow;
		}

		public async Task GetEmergencyContacts()
		{
			using var response = await Send(new HttpRequestMessage(HttpMethod.Get, GetBLBSSelfServiceApi(BLBSSelfServiceCode.GetEmergencyContactsV3)));
			// Unlike the suburb list, this saves whatever the server sends, with no date check.
			await _fileService.SaveEmergencyContactsFile(await response.Content.ReadAsStreamAsync());
		}

		/// <summary>
		/// The number is escaped, so "A 1" becomes A%201, and a null number is sent empty. The
		/// birth date is sent as year-month-day.
		/// </summary>
		static string AccountQuery(string arn, DateTime dob) =>
			$"?rentalAgreementNumber={Uri.EscapeDataString(arn ?? "")}&dateOfBirth={dob:yyyy-MM-dd}";

		async Task<T> Get<T>(string url) where T : BaseResult
		{
			using var response = await Send(new HttpRequestMessage(HttpMethod.Get, url));
			// Only a success status reaches here, so an ErrorMessage inside a 200 answer is caught
			// by Checked.
			return Checked(JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()));
		}

		/// <summary>
		/// The request goes as JSON; with attachments, as the "request" part of a multipart form
		/// with one part a file.
		/// </summary>
		async Task<string> Submit(HousingSelfServiceCode code, object request, IEnumerable<string> attachments)
		{
			// A non-null but empty attachments list still produces a multipart form, holding only
			// the request part.
			HttpContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
			if (attachments != null)
			{
				var form = new MultipartFormDataContent { { content, "request" } };
				foreach (var file in attachments)
				{
					// Each file is read fully into memory, and a missing path throws before
					// anything is sent.
					var fileContent = new ByteArrayContent(await File.ReadAllBytesAsync(file));
					fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
					// Every file uses the same field name, and only its file name is sent, not its
					// path.
					form.Add(fileContent, "attachments", Path.GetFileName(file));
				}
				content = form;
			}

			using var response = await Send(new HttpRequestMessage(HttpMethod.Post, GetHousingSelfServiceApi(code)) { Content = content });
			return Checked(JsonConvert.DeserializeObject<DetailsResult>(await response.Content.ReadAsStringAsync())).Details;
		}

		static async Task<HttpResponseMessage> Send(HttpRequestMessage request)
		{
			request.Headers.UserAgent.ParseAdd(UserAgent);
			var response = await Client.SendAsync(request);
			if (response.IsSuccessStatusCode)
				return response;

			// The body is read before disposing so the server's message can be used. A body that
			// is not JSON or has no ErrorMessage falls back to the status, e.g. "The server
			// answered 500 Internal Server Error."
			var body = await response.Content.ReadAsStringAsync();
			response.Dispose();
			string message = null;
			try
			{
				message = JsonConvert.DeserializeObject<BaseResult>(body)?.ErrorMessage;
			}
			catch (JsonException)
			{
			}
			throw new HttpRequestException(message ?? $"The server answered {(int)response.StatusCode} {response.ReasonPhrase}.");
		}

		static T Checked<T>(T result) where T : BaseResult
		{
			// An empty or "null" body deserializes to null and gives InvalidDataException. A set
			// ErrorMessage gives InvalidOperationException instead, so callers can see three
			// exception types in all.
			if (result == null)
				throw new InvalidDataException("The server sent no answer.");
			if (!string.IsNullOrEmpty(result.ErrorMessage))
				throw new InvalidOperationException(result.ErrorMessage);
			return result;
		}
	}
}
