/*
 * Remote calls: barcode and rental balance lookups keyed by a string and a date of birth, request
 * submissions returning a string, some with attachment strings, and two downloads that return no
 * value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PublicHousingApp.Data;
using System;

namespace PublicHousingApp.Services
{
	public interface IWebService
	{
		Task<BarcodeDetail> Barcode(string arn, DateTime dob);

		Task<RentalBalanceResult> RentalBalance(string arn, DateTime dob);

		Task<string> RequestAssistance(AssistanceRequest request);

		Task<string> AddHouseholdMember(AddHouseholdMemberRequest request, IEnumerable<string> attachments);
 
		Task<string> RemoveHouseholdMember(RemoveHouseholdMemberRequest request, IEnumerable<string> attachments);

		Task<string> NotifyAway(NotifyAwayRequest request, IEnumerable<string> attachments);

		Task<string> UpdateDetails(UpdateDetailsRequest request);

		Task GetSuburbValidationFile();

		Task GetEmergencyContacts();
	}
}
