/*
 * Builds the payer-modification monitoring lists for the signed-in user. Each method takes the
 * user id and role from the authenticated-user service and loads that user's first and last name
 * from the identity context. It then queries the Payer table and projects each row into an
 * anonymous object, which is wrapped in a success response. Initiators only see rows whose creator
 * matches their name. Any exception is logged through Serilog and returned as a 500 failure
 * response carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using static RevenueCompanionSuite.Application.Constants.ApplicationConstants;
using System.Security.Claims;
using RevenueCompanionSuite.Infrastructure.Identity.Models;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository :  IPayerModRespository
    {
        public async Task<object>  GetAllPayerMonitoring()
        {
            // Get user
            try
            {
                var user = _authenticatedUserService.UserId;
                // FirstOrDefault yields null when no user row matches the id, and the next line
                // then throws; the catch turns that into a failed response.
                var currentUser = _indentitycontext.Users.Where(i=>user == i.Id).FirstOrDefault();
                // Only a CreatedBy value that equals "FirstName LastName" with one space will
                // match this name in the initiator filters below.
                string teamMember = currentUser.FirstName + " " + currentUser.LastName; 
                var roleName = _authenticatedUserService.RoleName;

                // The role check ignores case, so "Initiator" and "INITIATOR" both match. A null
                // RoleName throws here and ends up in the catch.
                if(roleName.ToLower() == "initiator")
                {
                    // Initiators get every Approved row plus only the Modified rows they created.
                    // Status is returned as the enum member name, not the number.
                    var result  =   await _context.Payer
                    .Where(t => (t.StatusId == (int)ApprovalStatusEnum.Approved) || 
                    ((t.StatusId == (int)ApprovalStatusEnum.Modified) && (t.CreatedBy == teamMember) ))
                    .Select(t => new {
                        t.PayerId, t.PayerUtin, t.ExistingDetails,t.ModifiedDetails,t.ModifiedField, 
                        status =((ApprovalStatusEnum)t.StatusId).ToString(), requestedBy = t.CreatedBy, requestedOn = t.CreatedOn
                        }).ToListAsync();
                    // An empty list still counts as success; only the message text changes to "No
                    // record found".
                    return  SuccessMessage<object>(result, result.Count() > 0 ?  "List retrieved" : "No record found");

                }else{
                    // Any role other than initiator sees every Approved or Modified row, whoever
                    // created it.
                    var result  =   await _context.Payer
                    .Where(t => (t.StatusId == (int)ApprovalStatusEnum.Approved) || (t.StatusId == (int)ApprovalStatusEnum.Modified))
                    .Select(t => new {
                        t.PayerId, t.PayerUtin, t.ExistingDetails,t.ModifiedDetails,t.ModifiedField, 
                        status =((ApprovalStatusEnum)t.StatusId).ToString(), requestedBy = t.CreatedBy, requestedOn = t.CreatedOn
                        }).ToListAsync();
                    return  SuccessMessage<object>(result, result.Count() > 0 ?  "List retrieved" : "No record found");
                }

                
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"Error occurred while performing operation");
                // The raw exception message goes back to the caller with code 500.
                return FailureMessage<object>(500, ex.Message);
            }
            
        }

         /// <summary>
         /// Returns the decision history: every payer row whose status is not Pending, with
         /// reviewer fields added.
         /// </summary>
         public async Task<object>  GetPayerMonitoringHistory()
        {
            // Get user
            try
            {
                var user = _authenticatedUserService.UserId;
                // As in GetAllPayerMonitoring, a missing user row makes the next line throw, and
                // the catch turns that into a failure response.
                var currentUser = _indentitycontext.Users.Where(i=>user == i.Id).FirstOrDefault();
                string teamMember = currentUser.FirstName + " " + currentUser.LastName; 

                var roleName = _authenticatedUserService.RoleName;
                if(roleName.ToLower() == "initiator")
                {
                    // Initiators see only their own non-Pending rows. ModifiedBy and ModifiedOn
                    // are exposed as ApprovedBy and ApprovedOn, and RejectionComment as Remarks.
                    // Here status is the numeric StatusId as text.
                    var result  =   await _context.Payer
                    .Where(t => (t.StatusId != (int)ApprovalStatusEnum.Pending) && (t.CreatedBy == teamMember) )
                    .Select(t => new {
                    t.PayerId, t.PayerUtin, t.ExistingDetails,t.ModifiedDetails,t.ModifiedField, 
                    status =t.StatusId.ToString(), requestedBy = t.CreatedBy, requestedOn = t.CreatedOn, 
                    ApprovedBy = t.ModifiedBy ,ApprovedOn =  t.ModifiedOn, Remarks = t.RejectionComment
                    
                    }).ToListAsync();
                    return  SuccessMessage(result, result.Count() > 0 ?  "List retrieved" : "No record found");
                }else{
                    // Other roles get every non-Pending row, with the same projection as the
                    // initiator branch.
                    var result  =   await _context.Payer
                     .Where(t => (t.StatusId != (int)ApprovalStatusEnum.Pending))
                    .Select(t => new {
                    t.PayerId, t.PayerUtin, t.ExistingDetails,t.ModifiedDetails,t.ModifiedField, 
                    status =t.StatusId.ToString(), requestedBy = t.CreatedBy, requestedOn = t.CreatedOn, 
                    ApprovedBy = t.ModifiedBy ,ApprovedOn =  t.ModifiedOn, Remarks = t.RejectionComment
                        }).ToListAsync();
                    return  SuccessMessage(result, result.Count() > 0 ?  "List retrieved" : "No record found");
                }
            }
            catch (Exception ex)
            {
                // Failures are handled the same way as in GetAllPayerMonitoring, so callers
                // receive one response shape.
                Serilog.Log.Error(ex, $"Error occurred while performing operation");
                return FailureMessage<object>(500, ex.Message);
            }
            
        }
    }
}
