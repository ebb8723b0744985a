using System;
using System.Collections.Generic;
using System.Linq;
using RevenueCompanionSuite.Application.Constants;
using System.Linq.Expressions;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Domain.Entities;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using RevenueCompanionSuite.Domain.Entities.Modification;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using System.Net.Http;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Dapper;
using Serilog;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        /// <summary>
        /// Retrieves the pending payer modification requests along with their approval details
        /// </summary>
        /// <returns>A response wrapper containing list of payer details with approval information</returns>
        public async Task<object> GetAll()
        {
            try
            {
                var user = _authenticatedUserService.UserId;
                var findUser = _indentitycontext.Users.FirstOrDefault(i => user == i.Id);
                // If no identity user matches the id, findUser is null and this throws; the catch
                // below then returns a failed response.
                var fullName = findUser.FirstName + " " + findUser.LastName;
                var role = _authenticatedUserService.RoleName;

                // Initiators are matched by full name against CreatedBy, not by user id, so two
                // users with the same first and last name see each other's requests, and a rename
                // hides earlier requests.
                if (role.ToLower() == "initiator")
                {
                  // Only payers with StatusId 4 are listed, and the inner join drops any payer
                  // that has no approval-detail row.
                  var actvitylog = await _context.Payer
                   .Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved && t.CreatedBy == fullName)
                    .Join(_context.PayerApprovalDetail,
                    t => t.PayerId,
                    d => d.PayerId,
                    (t, d) => new
                    {
                        t.PayerId,
                        t.PayerUtin,
                        t.ExistingDetails,
                        t.ModifiedDetails,
                        t.ModifiedField,
                        status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                        requestedBy = t.CreatedBy,
                        dateRequested = t.CreatedOn,
                        approvedOn = d.ActedUponOn,
                        approvedBy = d.CreatedBy
                    }).ToListAsync();

                    // The join yields one row per approval-detail record, so a payer with several
                    // approvals appears several times; grouping by PayerId keeps only the first
                    // joined row per payer, and which approval's date and approver it carries is
                    // not ordered, so it can vary between calls.
                    var distinctObject = actvitylog.GroupBy(x => x.PayerId).Select(y => y.First()).ToList().Distinct().ToList();
                    // An empty list still returns a success wrapper, only with the "No record
                    // found" message.
                    return ApplicationConstants.SuccessMessage<object>(distinctObject, distinctObject.Count > 0 ? "List retrieved" : "No record found");
                }
                else
                {
                    // Non-initiator roles get every request with StatusId 4, with no creator
                    // filter.
                    var actvitylog = await _context.Payer.Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved)
                   .Join(_context.PayerApprovalDetail,
                    t => t.PayerId,
                    d => d.PayerId,
                    (t, d) => new
                    {
                        t.PayerId,
                        t.PayerUtin,
                        t.ExistingDetails,
                        t.ModifiedDetails,
                        t.ModifiedField,
                        status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                        requestedBy = t.CreatedBy,
                        dateRequested = t.CreatedOn,
                        approvedOn = d.ActedUponOn,
                        approvedBy = d.CreatedBy
                    }).ToListAsync();

                    var distinctObject = actvitylog.GroupBy(x => x.PayerId).Select(y => y.First()).ToList().Distinct().ToList();
                    return ApplicationConstants.SuccessMessage<object>(distinctObject, distinctObject.Count > 0 ? "List retrieved" : "No record found");
                }
                   
            }
            catch (Exception ex)
            {
                // Any failure is returned to the caller as a failed response carrying the
                // exception message.
                Log.Error(ex, "Error occurred while performing operation");
                return ApplicationConstants.FailureMessage<object>(500, ex.Message);
            }
        }

        /// <summary>
        /// Gets all approval details for a specific payer
        /// </summary>
        /// <param name="payerId">The ID of the payer</param>
        /// <returns>List of approval details for the specified payer</returns>
        public async Task<List<PayerApprovalDetailDTO>> GetApprovalDetailsByRequestAsync(string payerId)
        {
            try
            {
                var parameter = new DynamicParameters();
                // ActionType 3 selects the approval-detail lookup branch of the shared
                // payer-modification stored procedure.
                parameter.Add("@ActionType", 3);
                parameter.Add("@PayerId", payerId);

                return _dapper.GetAll<PayerApprovalDetailDTO>(AssignedConstants.Sp_PayerModification, parameter, System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred while performing operation");
                throw;
            }
        }

        /// <summary>
        /// Validates a Tax Identification Number (TIN) by making an external API call
        /// </summary>
        /// <param name="utin">The TIN to validate</param>
        /// <returns>External API response containing validation results</returns>
        public async Task<ExternalApiResponse> requestTinVerificationAsync(string utin)
        {
            try
            {
                // The identifier is appended directly to the configured base address, so that
                // address must end where the identifier belongs.
                return await ExternalApiCallAsync($"{ExternalLink.ValidateIRN}{utin}", HttpVerbEnum.GET);
            }
            catch (Exception ex)
            {
                // Any exception from the external call, including a timeout, is logged and turned
                // into a null result.
                Log.Error(ex, "Error occurred while performing operation");
                return null;
            }
        }

        /// <summary>
        /// Sends a GET to an outside service, whatever verb is passed, and reads its reply as
        /// ExternalApiResponse.
        /// </summary>
        private async Task<ExternalApiResponse> ExternalApiCallAsync(string url, HttpVerbEnum verb)
        {
            return await _httpClientHelperService.GetAsync<ExternalApiResponse>(url);
        }
    }
}
