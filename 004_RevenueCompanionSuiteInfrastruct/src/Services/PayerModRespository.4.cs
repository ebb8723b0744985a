using AutoMapper;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.DTOs.Log;
using RevenueCompanionSuite.Application.DTOs.Modification.Payer;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Helper;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        /// <summary>
        /// Checks run in order: approval config for the modification module, then no open request
        /// for this UTIN, and only then the external registration lookup.
        /// </summary>
        public async Task<ExternalApiResponse> SearchPayer(string utin)
        {
            try
            {
                var response = new ExternalApiResponse();

                // Only the first config row whose module code equals the modification code
                // matters; the selected columns just test that one exists.
                var validateApprovalActivation = _context.ModuleApprovalConfig.Join(_context.Module,
                    c => c.ModuleId, m => m.ModuleId,
                    (c, m) => new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence }).
                    FirstOrDefault(c=>c.Code.Equals(_modulecode.Modification));

                if (validateApprovalActivation==null)
                {
                    // StatusId -1 marks missing approval setup, distinct from 99 for a pending
                    // request.
                    response.StatusId = -1;response.Succeeded = false;
                    response.Message = "Approval Setting not configured for this app module";
                    return response;
                }
                // Any record for this UTIN whose status is neither Approved nor Declined counts as
                // open, so a second change is blocked until the first finishes.
                if (_context.Payer.Any(x => x.PayerUtin == utin &&
                           (x.StatusId != (int)TransactionType.Approved &&
                           x.StatusId != (int)TransactionType.Declined)))
                {
                    response.StatusId = 99;response.Succeeded = false;
                    response.Message = "This request is already under process, kindly wait while the approval and authorization is completed";
                    return response;
                }
                // The UTIN is placed into the query string as given, with no encoding.
                response = await _httpClientHelperService.GetAsync<ExternalApiResponse>(ExternalLink.PayerServiceUrl + $"PayerRegistration/get-payerId-details?payerId={utin}");

                return response;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so callers receive the exception rather than a
                // failed response.
                Serilog.Log.Error($"{ex.Message}", "An error has occurred on payer external service, SearchPayer");

                throw;
            }
        }

        public async Task<Response<dynamic>> GetPayerModifiedRecordByPayerId(string payerId)
       {
            var response = new Response<dynamic>();
            try
            {
                Dictionary<string, dynamic> data = new();
                var payer = await _context.Payer.AsQueryable().Where(x => x.PayerId.Equals(payerId)).ToListAsync();

                var approvalHistory = await _context.PayerApprovalDetail.Where(p => p.PayerId == payerId)
                    .Select(p =>  new { p.PayerApprovalId, p.PayerId,p.Comment,p.RoleName,fullName = p.CreatedBy, p.CreatedOn, p.ActedUponOn })
                    .ToListAsync();


                var document = await _context.PayerDocument.FirstOrDefaultAsync(x => x.PayerId.Equals(payerId));
                // The document is attached only when both payer rows and a document exist;
                // otherwise the "document" key holds an empty string, so callers must handle two
                // types.
                if (payer.Count > 0 && document != null)
                {
                    data.Add("payer", payer);
                    data.Add("approvalDetails", approvalHistory);
                    data.Add("document", document);
                }
                else
                {
                    data.Add("payer", payer);
                    data.Add("approvalDetails", approvalHistory);
                    data.Add("document", "");
                }


                response.Succeeded = true;
                response.Data = data;
                data = null; payer = null;approvalHistory = null; document = null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"{ex.Message}", "An error has occurred on GetPayerModifiedRecordByPayerId");
                response.Succeeded = false;
                response.Message = ex.Message;
                
            }
            return response;
        }
    }
}
