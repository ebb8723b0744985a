/*
 * Lists payment modification requests awaiting approval for the signed-in user, with the rows
 * shown depending on the user's role. The user's full name is rebuilt from the identity store and
 * compared with each request's creator. An initiator sees every pending request but only the
 * submitted requests they created; any other role sees all pending and submitted requests. Results
 * are wrapped in a success message; any exception is logged and null is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setup;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        public async Task<object> GetAllForAuthenticatedUser()
        {
            try
            {
                string userId = _authenticatedUserService.UserId;
                // The full name built next must equal CreatedBy exactly, for example "Ada
                // Lovelace", for an initiator's own submitted requests to be returned.
                var authUser = _indentitycontext.Users.Where(x => x.Id == userId).FirstOrDefault();
                string authenticatedName = authUser.FirstName + " " + authUser.LastName;
                string requestedByRole = _authenticatedUserService.RoleName;

                // ToLower makes the role check case-insensitive, so "Initiator" and "INITIATOR"
                // both take this branch; every other role takes the else branch.
                if (requestedByRole.ToLower() == "initiator")
                {
                    // The parentheses tie the creator check to Submitted rows only, so Pending
                    // rows come back whoever created them.
                    var data = await _context.Payment

                    .Where( t => t.StatusId == (int)ApprovalStatusEnum.Pending
                    || (t.StatusId == (int)ApprovalStatusEnum.Submitted 
                     && t.CreatedBy == authenticatedName))

                   .Select(t => new
                    {
                        t.PaymentId,
                        t.PaymentRefNo,

                        t.ExistingDetails,
                        t.ModifiedDetails,
                        t.ModifiedField,
                        status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                       requestedBy = t.CreatedBy,
                        requestedOn = t.CreatedOn



                    }).ToListAsync();

                    // An empty list is still a success, only with the "No record found" message.
                    return ApplicationConstants.SuccessMessage<object>(data, data.Count() > 0 ? "List retrieved" : "No record found");
                }
                else
                {

                    var data = await _context.Payment

                  .Where(t => t.StatusId == (int)ApprovalStatusEnum.Pending
                  || t.StatusId == (int)ApprovalStatusEnum.Submitted)

                    .Select(t => new
                    {
                        t.PaymentId,
                        t.PaymentRefNo,

                        t.ExistingDetails,
                        t.ModifiedDetails,
                        t.ModifiedField,
                        status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                       requestedBy = t.CreatedBy,
                       requestedOn = t.CreatedOn


                    }).ToListAsync();

                    return ApplicationConstants.SuccessMessage<object>(data, data.Count() > 0 ? "List retrieved" : "No record found");
                }

            }
            catch (Exception err)
            {
                Log.Error(err, "Error occured while performing operation");
                // Callers get null rather than a wrapped error, so they must check for it.
                return null;
            }

        }

    }

}
