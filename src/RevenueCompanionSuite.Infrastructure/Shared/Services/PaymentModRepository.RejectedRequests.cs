/*
 * Lists rejected payment modification requests for the signed-in user, each paired with who
 * rejected it and when. The current user's full name and role are looked up first. Initiators see
 * only the requests they created; every other role sees all rejected requests. Each payment is
 * joined to its approval detail rows, cut down in memory to one row per payment, and wrapped in
 * the shared success envelope. Any exception is logged and turns into a null result.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Services;
using Dapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Filters;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using Serilog;
using RevenueCompanionSuite.Domain.Entities.Modification;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        /// <summary>
        /// Returns the success envelope holding the list, or null when any step throws.
        /// </summary>
        public async Task<object> GetPaymentForApprovalNoPageDapper()
        {
            // Assigned in both role branches, so it is always set when the try block completes.
            object entityList;
            try
            {
                var userId = _authenticatedUserService.UserId;
                // If no user has this ID, user is null and the next line throws; the catch below
                // then returns null.
                ApplicationUser user = _indentitycontext.Users.FirstOrDefault(i => userId == i.Id);
                // Built as "First Last" with a single space, and compared as exact text with the
                // payment's CreatedBy.
                var fullName = user.FirstName + " " + user.LastName;

                // A null role name makes ToLower throw, which also ends in a null result.
                var rolename = _authenticatedUserService.RoleName;
                // The role comparison ignores case; any role other than initiator sees every
                // rejected request.
                if (rolename.ToLower() == "initiator")
                {
                    // This is an inner join, so a rejected payment with no approval detail row is
                    // left out. A payment with two detail rows comes back as two rows.
                    var paymentQuery = _context.Payment
                                            .Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected && t.CreatedBy == fullName)
                                            .Join(
                                                _context.PaymentApprovalDetail,
                                                t => t.PaymentId,
                                                d => d.PaymentId,
                                                (t, d) => new
                                                {
                                                    t.PaymentId,
                                                    t.PaymentRefNo,
                                                    t.ExistingDetails,
                                                    t.ModifiedDetails,
                                                    t.ModifiedField,
                                                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                                                    requestedBy = t.CreatedBy,
                                                    dateRequested = t.CreatedOn,
                                                    t.Reason,
                                                    disapprovedOn = d.ActedUponOn,
                                                    disapprovedBy = d.CreatedBy,
                                                }
                                            ).ToListAsync();

                    // Awaits the query task built above; both branches run the same query apart
                    // from the creator filter.
                    var entities = await paymentQuery;
                    // Grouping by PaymentId keeps one row per payment. For example, payment 7 with
                    // two detail rows yields one row. No ordering is applied, so which row's
                    // disapprovedOn and disapprovedBy survive depends on the order of the results.
                    entityList = ApplicationConstants.SuccessMessage<object>(entities.GroupBy(x => x.PaymentId).Select(y => y.First()).Distinct().ToList(),
                                                   entities.Count() > 0 ? "List retrieved" : "No record found");
                }
                else
                {
                    // Same projection as the initiator branch but with no creator filter, awaited
                    // at once.
                    var paymentQuery = await _context.Payment
                                            .Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected)
                                            .Join(
                                                _context.PaymentApprovalDetail,
                                                t => t.PaymentId,
                                                d => d.PaymentId,
                                                (t, d) => new
                                                {
                                                    t.PaymentId,
                                                    t.PaymentRefNo,
                                                    t.ExistingDetails,
                                                    t.ModifiedDetails,
                                                    t.ModifiedField,
                                                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                                                    requestedBy = t.CreatedBy,
                                                    dateRequested = t.CreatedOn,
                                                    t.Reason,
                                                    disapprovedOn = d.ActedUponOn,
                                                    disapprovedBy = d.CreatedBy,
                                                }
                                            ).ToListAsync();

                    // Runs in memory on the fetched list and keeps the first row of each payment.
                    var entities = paymentQuery.GroupBy(x => x.PaymentId).Select(y => y.First()).Distinct().ToList();
                    entityList = ApplicationConstants.SuccessMessage<object>(entities, entities.Count() > 0 ? "List retrieved" : "No record found");
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
                // Callers get null rather than an envelope and must check for it.
                return null;
            }
            return entityList;
        }
    }
}
