/*
 * Builds the list of rejected payer modification requests, joined to their approval detail rows,
 * for the current user. The current user's identity record supplies a "First Last" name, and the
 * role decides whether the list is cut to that user's own requests. The method uses services and
 * contexts held as fields by other parts of this partial class. It wraps the deduplicated result
 * in a success response, or any exception in a failure response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        /// <summary>
        /// Returns rejected (StatusId 5) payer changes joined to their approval details; payers with
        /// no approval detail row are left out by the inner join.
        /// </summary>
        public async Task<object> GetModifiedPayerAprovalList()
        {
            try
            {
                // This id is looked up against the identity store's user ids to find the
                // requester's name.
                string user = _authenticatedUserService.UserId;
                var currentUser = _indentitycontext.Users.FirstOrDefault(i => user == i.Id);
                // If no identity user matches the id, currentUser is null and this throws; the catch
                // then logs it and returns a failed response.
                string currentUserFullName = currentUser.FirstName + " " + currentUser.LastName;
                // A null role name would make ToLower throw, which the catch turns into a failed
                // response.
                string currentUserRoleName = _authenticatedUserService.RoleName;
                // The role check ignores case, so "Initiator" and "INITIATOR" both take this
                // branch; any other role, including an unknown one, sees every rejected request.
                if(currentUserRoleName.ToLower()=="initiator")
                {
                    // Requests are matched by the stored creator name, not by user id, so
                    // CreatedBy must equal the built name exactly: FirstName "Ada" and LastName
                    // "Obi" give "Ada Obi".
                    var list =await (from t in _context.Payer.Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected && t.CreatedBy == currentUserFullName)
                                     join d in _context.PayerApprovalDetail on t.PayerId equals d.PayerId
                                     select new
                                     {
                                         // Every row here passed the Rejected filter, so the
                                         // status text is always that enum member's name.
                                         t.PayerId,
                              t.PayerUtin,
                              t.ExistingDetails,
                              t.ModifiedDetails,
                              t.ModifiedField,
                              status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                              requestedBy = t.CreatedBy,
                              dateRequested = t.CreatedOn,
                              t.Reason,
                              disapprovedOn=d.ActedUponOn,
                              disapprovedBy=d.CreatedBy
                          }).AsNoTracking().ToListAsync();    
                    // The inner join gives one row per matching approval detail row, so a payer
                    // with two detail rows appears twice. Grouping by PayerId keeps one row per
                    // payer. With no ordering, which row's disapprovedOn and disapprovedBy survive
                    // depends on the order the database returns.
                    var distinctList = list.GroupBy(x => x.PayerId).Select(y => y.First()).Distinct().ToList();
                    // An empty list is still a success; only the message text changes.
                    return ApplicationConstants.SuccessMessage(distinctList, distinctList.Count() > 0 ? "List retrieved" : "No record found");
                }
                else
                {
                    // This is the same query as the initiator branch but without the creator
                    // filter, so every rejected request is returned.
                    var list = await (from t in _context.Payer.Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected)
                                      join d in _context.PayerApprovalDetail on t.PayerId equals d.PayerId
                                      select new
                                      {
                                          t.PayerId,
                                          t.PayerUtin,
                                          t.ExistingDetails,
                                          t.ModifiedDetails,
                                          t.ModifiedField,
                                          status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                                          requestedBy = t.CreatedBy,
                                          dateRequested = t.CreatedOn,
                                          t.Reason,
                                          disapprovedOn = d.ActedUponOn,
                                          disapprovedBy = d.CreatedBy
                                      }).AsNoTracking().ToListAsync();
                    // As in the initiator branch, this keeps one joined row per payer.
                    var distinctList = list.GroupBy(x => x.PayerId).Select(y => y.First()).Distinct().ToList();
                    return ApplicationConstants.SuccessMessage(distinctList, distinctList.Count() > 0 ? "List retrieved" : "No record found");
                }

            }
            catch (Exception ex)
            {
                // The static Serilog logger records the full exception, while the caller only
                // receives its message text.
                Log.Error(ex, $"Error occurred while performing operation");
                // Callers get a failed response on any failure, not an empty success message.
                return ApplicationConstants.FailureMessage<object>(500, ex.Message);
            }
        }



    }
}
