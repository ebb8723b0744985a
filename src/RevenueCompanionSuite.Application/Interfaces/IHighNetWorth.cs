/*
 * Contract for high-net-worth payers. A list of requests is created at once, entries are listed
 * (all, or those awaiting approval) and fetched by id, then approved or disapproved. A separate
 * call resets the payers.
 */
using RevenueCompanionSuite.Application.DTOs.HighNetWorth;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IHighNetWorth
    {
        Task<Response<string>> CreateHighNetWorthIndividual(List<CreateHighNetWorthRequest> request);
        Task<Response<List<HighNetworthExternalResponse>>> GetAllHighNetWorthIndividuals(bool includeInactive = false);
        Task<Response<List<HighNetWorthResponse>>> GetAllHighNetWorthIndividualsForApproval();
        /// <summary>
        /// The taxpayer list takes DevExtreme load options, which a request binds through
        /// DataSourceLoadOptionsBinder.
        /// </summary>
        Task<Response<DevEpressApiResponse<TaxPayerList>>> GetListOfTaxPayers(DataSourceLoadOptions loadOptions);
        Task<Response<HighNetWorthResponse>> GetHighNetWorthById(int highNetWorthId);
        Task<Response<string>> ApproveOrDisApproveRequest(HighNetworthApprovalRequestDto request);
        Task<Response<string>> ResetHighNetWorthPayers();
    }
}
