/*
 * Records checker validations on payer modification requests and builds the current user's payer
 * lists by workflow status. ValidatePayer writes a PayerApprovalDetail row, then raises the
 * payer's CountOfChecked and sets Accepted status once the required number of checkers is reached.
 * GetPayerApprovalDetails reads those rows back. The pending, approved and rejected listings
 * filter by the authenticated user's id or role, return a count with the query, and wrap the
 * result in a tuple with null. GetModuleId resolves the module id that the rejected listings
 * filter on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Models;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        public async Task<Response<string>> ValidatePayer(PayerValidatorDTO model)
        {
            try
            {
                var Payer = await _context.Payer.Where(x => x.PayerId.Equals(model.PayerId)).FirstOrDefaultAsync();
                // A missing PayerId returns a failure message and writes nothing.
                if (Payer is null)
                    return ApplicationConstants.FailureMessage("No request exist with this PayerId");

                // Once the required number of checks is reached, later calls succeed without
                // recording a row. The test is equality, so a count already above the required
                // number goes on to record another row.
                if (Payer.CountOfChecked.Equals(Payer.NoOfCheckersRequired))
                    return ApplicationConstants.SuccessMessage("Number of required checker has been completed", null);

                string userId = _authenticatedUserService.UserId;
                // If no identity user matches, user is null and building CreatedBy throws. A
                // RankId that is not an integer makes int.Parse throw. Either way the catch
                // returns a 500 response.
                var user = _indentitycontext.Users.FirstOrDefault(i => userId == i.Id);

                PayerApprovalDetail approvalDetail = new()
                {

                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                    Comment = model.Comment,
                    PayerId = model.PayerId,
                    UserId = _authenticatedUserService.UserId,
                    CreatedBy = user.FirstName + " " + user.LastName,
                    RoleName = _authenticatedUserService.RoleName,
                    ActedUponOn = DateTime.Now,

                };


                await _context.PayerApprovalDetail.AddAsync(approvalDetail);

                // The payer's counter changes only if the detail row was actually written.
                if (await _context.SaveChangesAsync() > 0)
                {
                    // Worked example: 3 checkers required and 2 recorded gives 2 + 1 == 3, so the
                    // count becomes 3 and the status becomes Accepted.
                    int newCount = Payer.CountOfChecked + 1;

                    if (newCount.Equals(Payer.NoOfCheckersRequired))
                    {
                        Payer.CountOfChecked = newCount;
                        Payer.StatusId = (int)StatusCode.Accepted;
                        _context.Payer.Update(Payer);
                    }
                    else
                    {
                        // This raises the count only while it is below the required number. For
                        // example, with 3 required and 0 recorded, the count becomes 1 and the
                        // status is left as it is.
                        if (Payer.CountOfChecked < Payer.NoOfCheckersRequired)
                        {
                            Payer.CountOfChecked = newCount;

                            _context.Payer.Update(Payer);

                        }
                    }

                    // This save is separate from the one that stored the detail row. If it throws,
                    // the detail row stays saved and the catch returns a 500 response.
                    await _context.SaveChangesAsync();



                    return ApplicationConstants.SuccessMessage("Success", null);

                }
                else
                    return ApplicationConstants.FailureMessage("An error has occurred");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"Error occurred while performing operation: ValidatePayer Endpoint");
                // The exception text is sent back to the caller with code 500.
                return ApplicationConstants.FailureMessage<string>(500, ex.Message);
            }

        }


        /// <summary>
        /// There is no try/catch, so database errors reach the caller. An unknown payerId gives an
        /// empty list. ApprovalRankingId and ActedUponOn are not copied to the DTO.
        /// </summary>
        public async Task<List<PayerApprovalDetailDTO>> GetPayerApprovalDetails(string payerId)
        {


            var approvalDetails = await _context.PayerApprovalDetail.Where(x => x.PayerId.Equals(payerId)).ToListAsync();

            return approvalDetails.Select(x => new PayerApprovalDetailDTO()
            {
                RoleName = x.RoleName,
                UserId = x.UserId,
                CreatedBy = x.CreatedBy,
                CreatedOn = x.CreatedOn,
                Comment = x.Comment,

            }).ToList();

        }
        public async Task<object> GetPendingPayerRequest()
        {

            int moduleId = GetModuleId();
            var users = await _indentitycontext.Users.Where(u => u.RoleId == _authenticatedUserService.RoleId).FirstOrDefaultAsync();

            // The inner joins drop payers that have no matching ApprovalRanking or ApprovalStatus
            // row. && binds tighter than ||, so two cases match: Accepted payers where the user is
            // the authorizer or the checker, and Pending payers assigned to the user as checker
            // that still need checks.
            var data = from p in _context.Payer
                       join r in _context.ApprovalRanking on p.ApprovalRankingId equals r.ApprovalRankingId
                       join rq in _context.ApprovalStatus on p.StatusId equals rq.StatusId

                       where rq.StatusId == (int)StatusCode.Accepted && (p.AuthorizerAssignedTo.Equals(_authenticatedUserService.UserId) || p.AssignedTo.Equals(_authenticatedUserService.UserId))
    ||
                       rq.StatusId == (int)StatusCode.Pending && p.AssignedTo.Equals(_authenticatedUserService.UserId) && (p.CountOfChecked < p.NoOfCheckersRequired)
                       select new PayerDTO
                       {
                           // IsChecker and IsAuthorizer are worked out per row from the assignment
                           // columns, so one user can have both flags set.
                           PayerId = p.PayerId,

                           IdentificationNumber = p.IdentificationNumber,

                           Email = p.Email,
                           BusinessName = p.BusinessName,

                           IndustryName = p.IndustryName,
                           Year = p.Year,
                           FirstName = p.FirstName,
                           LastName = p.LastName,
                           IsSelectedAssessment = p.IsSelectedAssessment,
                           IsChecker = (p.AssignedTo.Equals(_authenticatedUserService.UserId)) ? true : false,
                           IsAuthorizer = p.AuthorizerAssignedTo.Equals(_authenticatedUserService.UserId) ? true : false,
                           Status = rq.Name,
                           StatusId = p.StatusId,
                       };
            // CountAsync runs its own count query. This method does not execute data itself. The
            // query is handed to SuccessMessage as it is.
            var totalCount = await data.CountAsync();

            var result = ApplicationConstants.SuccessMessage(totalCount: totalCount, transcount: totalCount, data: data);

            // The result is a tuple boxed as object, with null as its second item, not a Response.
            return (result, (object)null);

        }

        public async Task<object> GetApprovedPayerRequest()
        {

            int moduleId = GetModuleId();
            // Approved payers qualify only when CountOfChecked has reached or passed
            // NoOfCheckersRequired and the user is the assigned checker. There is no join to
            // ApprovalStatus, so Status is not filled in.
            var data = _context.Payer.Where(p => p.StatusId == (int)StatusCode.Approved && (p.NoOfCheckersRequired <=
             p.CountOfChecked) && p.AssignedTo.Equals(_authenticatedUserService.UserId)).Select(p => new PayerDTO
             {
                 PayerId = p.PayerId,




                 Email = p.Email,
                 BusinessName = p.BusinessName,

                 IndustryName = p.IndustryName,
                 Year = p.Year,
                 FirstName = p.FirstName,
                 LastName = p.LastName
             });



            var totalCount = await data.CountAsync();

            var result = ApplicationConstants.SuccessMessage(totalCount: totalCount, transcount: totalCount, data: data);

          

            return (result, (object)null);

        }




        public async Task<object> GetRejectedPayerRequest()
        {

            int moduleId = GetModuleId();
            // This takes any user that has the caller's RoleId. If there is none, users is null
            // and the next line throws. This method has no catch, so the exception reaches the
            // caller.
            var users = _indentitycontext.Users.Where(u => u.RoleId == _authenticatedUserService.RoleId).FirstOrDefault();

            // Role id "1" sees every rejected payer in the module. Any other role sees only
            // rejected payers assigned to the caller.
            if (users.RoleId.Equals("1"))
            {
                var data = from p in _context.Payer
                           join r in _context.ApprovalRanking on p.ApprovalRankingId equals r.ApprovalRankingId
                           join rq in _context.ApprovalStatus on p.StatusId equals rq.StatusId

                           where rq.StatusId == (int)StatusCode.Rejected && r.ModuleId.Equals(moduleId)
                           select new PayerDTO
                           {
                               PayerId = p.PayerId,


                               Email = p.Email,
                               BusinessName = p.BusinessName,

                               IndustryName = p.IndustryName,
                               Year = p.Year,
                               FirstName = p.FirstName,
                               LastName = p.LastName,
                               Status = rq.Name
                           };

                var totalCount = await data.CountAsync();
                var result = ApplicationConstants.SuccessMessage(totalCount: totalCount, transcount: totalCount, data: data);

               

                return (result, (object)null);
            }
            else
            {

                // This uses the same joins and module filter as the branch above, with the
                // AssignedTo condition added.
                var data = from p in _context.Payer
                           join r in _context.ApprovalRanking on p.ApprovalRankingId equals r.ApprovalRankingId
                           join rq in _context.ApprovalStatus on p.StatusId  equals rq.StatusId

                           where (rq.StatusId == (int)StatusCode.Rejected ) &&
                             r.ModuleId.Equals(moduleId) && p.AssignedTo.Equals(_authenticatedUserService.UserId)
                           select new PayerDTO
                           {
                               PayerId = p.PayerId,
                               Status = rq.Name,


                               Email = p.Email,
                               BusinessName = p.BusinessName,

                               IndustryName = p.IndustryName,
                               Year = p.Year,
                               FirstName = p.FirstName,
                               LastName = p.LastName
                           };

                var totalCount = await data.CountAsync();
                var result = ApplicationConstants.SuccessMessage(totalCount: totalCount, transcount: totalCount, data: data);

             

                return (result, (object)null);
            }


        }



        private int GetModuleId()
        {
            var moduleCode = _modulecode.Modification;
            // This joins approval configs to modules and takes the first row whose Code equals the
            // Modification code. If no row matches, FirstOrDefault returns null and reading
            // ModuleId throws NullReferenceException. If several configs share that code, the one
            // chosen follows the database's row order.
            var moduleId = (from c in _context.ModuleApprovalConfig
                            join m in _context.Module
                            on c.ModuleId equals m.ModuleId
                            select new
                            {
                                m.Code,
                                m.ModuleId,
                                c.ModuleApprovalId,
                                c.NoOfAuthorizersRequired,
                                c.NoOfCheckersRequired,
                                c.IsApprovalSequence
                            }).FirstOrDefault(c => c.Code == moduleCode)
                            .ModuleId;
            return moduleId;
        }

    }
}
