/*
 * Keeps track of which supervisor users are mapped to each initiator user, lists candidate and
 * mapped users, and stores one approval configuration per module. Mapping rows and module settings
 * come from the application database context, while names and roles come from the identity
 * context. Because these are separate contexts, a method queries one of them, materializes the
 * result, and then uses it in memory or as a parameter against the other. Every public method
 * catches any exception, logs it and returns a failure value instead of throwing. Writes are saved
 * one row at a time, so rows stored before a failure stay stored.
 */
#region Using
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Threading.Tasks; 
#endregion


namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Methods share only the injected contexts and services, so they can be called in any order.
    /// </summary>
    public class ModuleRepository : IModuleRepository
    {
        /// <summary>
        /// Used only by UpdateModule, to confirm that the module exists before its approval
        /// settings are written.
        /// </summary>
        private readonly IGenericRepositoryAsync<AppModule> _modulerepository;
        /// <summary>
        /// Holds the UserMapping and ModuleApprovalConfig sets that every write in this class goes
        /// to.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        /// <summary>
        /// Supplies the Email that is stamped into CreatedBy or UpdatedBy on module approval
        /// settings.
        /// </summary>
        private readonly IAuthenticatedUserService _authservice;
        /// <summary>
        /// Source of users, roles and user-role links, queried separately from the application
        /// context.
        /// </summary>
        private readonly IdentityContext _identityContext;
        ILogger<string> _logger;
        public ModuleRepository
            (
            IGenericRepositoryAsync<ModuleApprovalConfig> genericrepository,             
            IMapper mapper, 
            IAuthenticatedUserService authservice,
            ILogger<string> logger,
            IGenericRepositoryAsync<AppModule> modulerepository,
            ApplicationDbContext context,IdentityContext identityContext
            )
        {
            _authservice = authservice;
            _mapper = mapper;           
            this._logger = logger;
            this._modulerepository = modulerepository;
            this._context = context;
            this._identityContext = identityContext; 
        }

        /// <summary>
        /// Lists users who could still be mapped as supervisors of the given initiator. Users
        /// already mapped to that initiator, the Administrator user found below, and rows whose
        /// role is Initiator are left out. When nothing remains, the method returns a success
        /// response with null data rather than an empty list.
        /// </summary>
        public async Task<Response<List<MappedUsersDTO>>> CheckMapStatus(string InitiatorUserId)
        {
            try { 
                // Materialized here so the id list can be passed into the identity query as a
                // parameter. The list is empty when the initiator has no mappings yet.
                var existingMap = await _context.UserMapping.Where(x => x.InitiatorUserId == InitiatorUserId).Select(x=>x.SupervisorUserId).ToListAsync();
                // Takes the first user-role row whose role name equals the Administrator enum
                // name.
                var superAdmin = await (from r in _identityContext.Roles
                                        join ur in _identityContext.UserRoles on r.Id equals ur.RoleId
                                        select new { r.Name, ur.UserId })
                                .FirstOrDefaultAsync(x => x.Name == Enum.GetName(typeof(Roles), Roles.Administrator)); 
                // Null when no user holds the Administrator role.
                var superAdminId = superAdmin?.UserId;
                // Both branches leave out users in the Initiator role.
                if (existingMap.Count > 0)
                {
                    // The join yields one row per user-role pair. A user who holds both Validator
                    // and Authorizer therefore appears twice, once with each role name.
                    var query = await (from u in _identityContext.Users
                                       join r in _identityContext.UserRoles on u.Id equals r.UserId
                                       select new { User = u, Role = r })
                                       .Where(x => !existingMap.Contains(x.User.Id) && x.User.Id != superAdminId)
                                       .Join(_identityContext.Roles, 
                                       ur => ur.Role.RoleId, 
                                       r => r.Id, 
                                       (ur, r) => new { ur.User.FirstName, ur.User.LastName, ur.User.Id,RoleName= r.Name })
                                .Where(x=>x.RoleName!=Roles.Initiator.ToString())                     
                                .ToListAsync();

                    if (query.Count > 0)
                    {
                        List<MappedUsersDTO> response = new List<MappedUsersDTO>();
                        foreach (var user in query)
                        {
                            var record = new MappedUsersDTO();
                            record.FirstName = user.FirstName;record.LastName = user.LastName;record.Id = user.Id;record.RoleName = user.RoleName;
                            response.Add(record);
                        }
                        return ApplicationConstants.SuccessMessage<List<MappedUsersDTO>>(response, "Successful");
                    }
                    else
                    {
                        return ApplicationConstants.SuccessMessage<List<MappedUsersDTO>>(null, "Successful but 0 user found");
                    }
                }
                else
                {
                    // existingMap is empty on this path, so the Contains filter removes nothing.
                    // Only the Administrator user and Initiator-role rows are dropped.
                    var query = await (from u in _identityContext.Users
                                       join r in _identityContext.UserRoles on u.Id equals r.UserId
                                       select new { User = u, Role = r })
                      .Where(x => !existingMap.Contains(x.User.Id) && x.User.Id != superAdminId)
                      .Join(_identityContext.Roles,
                      ur => ur.Role.RoleId,
                      r => r.Id,
                      (ur, r) => new { ur.User.FirstName, ur.User.LastName, ur.User.Id, RoleName = r.Name })                      
                      .Where(x => x.RoleName != Roles.Initiator.ToString())
                      .ToListAsync();
                    if (query.Count > 0)
                    {
                        List<MappedUsersDTO> response = new List<MappedUsersDTO>();
                        foreach (var user in query)
                        {
                            var record = new MappedUsersDTO();
                            record.FirstName = user.FirstName;record.LastName = user.LastName;record.Id = user.Id;record.RoleName = user.RoleName;
                            response.Add(record);
                        }
                        return ApplicationConstants.SuccessMessage<List<MappedUsersDTO>>(response, "Successful");
                    }
                    else
                    {
                        return ApplicationConstants.SuccessMessage<List<MappedUsersDTO>>(null, "Successful but found 0 user found");
                    }
                }                
            }
            catch (Exception ex)
            {
                // The exception message is logged, and callers get a failure response whose data
                // is null.
                _logger.LogError(ex.Message, "An error has occured on CheckMapStatus");
                return ApplicationConstants.FailureMessage<List<MappedUsersDTO>>(null, "An error occured");
            }
        }


        /// <summary>
        /// Returns the id, names and role name of every user in the Initiator role, as anonymous
        /// objects wrapped in a success response. A user appears once for each Initiator role link
        /// they hold.
        /// </summary>
        public async Task<object> GetAllInitiators()
        {
             
            try
            { 
                    var query = await (from u in _identityContext.Users
                                       join r in _identityContext.UserRoles on u.Id equals r.UserId
                                       select new { User =u,Role =r})
                                .Join(_identityContext.Roles, ur => ur.Role.RoleId,r=> r.Id,
                                (ur, r) =>             
                                new
                                {
                                    ur.User.FirstName,ur.User.LastName,ur.User.Id,r.Name
                                })
                                    .Where(x => x.Name == Enum.GetName(typeof(Roles), Roles.Initiator)) 
                                    .ToListAsync(); 
                return ApplicationConstants.SuccessMessage<object>(query, "Successful");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured on GetAllInitiators");
                // The failure response is typed as a mapped-user list, but the method's declared
                // object return type accepts it.
                return ApplicationConstants.FailureMessage<List<MappedUsersDTO>>(null, "An error occured");
            }
        }

        /// <summary>
        /// Summarises the mappings per initiator, giving each initiator's names, id and the number
        /// of supervisors mapped to them. The list is returned bare, not wrapped in a Response like
        /// the other methods.
        /// </summary>
        public async Task<object> GetAllMappedInitiators()
        {
            try
            {
                // Runs synchronously and yields one entry per distinct InitiatorUserId.
                var userIds = _context.UserMapping
        .GroupBy(s => s.InitiatorUserId)
        .Select(s => new
        {
            Key = s.Key
        })
        .ToList();


                var initiators = new List<MappedUsersDTO>();
                foreach (var user in userIds)
                {
                    var res = new MappedUsersDTO();
                    // This is one round trip per initiator. If the initiator's user row no longer
                    // exists, initiator is null and the entry keeps only its id and count.
                    var initiator = await _identityContext.Users.FirstOrDefaultAsync(x => x.Id == user.Key);
                    res.FirstName = initiator?.FirstName;
                    res.LastName = initiator?.LastName;
                    res.Id = user.Key;

                    // Count occurrences of each initiator in the result
                    res.Count = _context.UserMapping.Where(x=>x.InitiatorUserId==user.Key).ToList().Count();

                    initiators.Add(res);
                }
                // Empty when no mappings exist.
                return initiators;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured on GetAllMappedInitiators");
                // Callers receive null rather than a failure response, so they must check for it.
                return null;
            }
        }

        /// <summary>
        /// Lists the supervisors mapped to one initiator, with names and role, in mapping-row
        /// order. An unknown initiator id yields a success response holding an empty list.
        /// </summary>
        public async Task<object> GetUsersMappedToInitiators(string initiatorUserId)
        {
            try
            {
                var mappings = await _context.UserMapping.Where(x => x.InitiatorUserId == initiatorUserId).ToListAsync();
                var supervisors = new List<MappedUsersDTO>();
                foreach (var user in mappings)
                {
                    // Issues one identity query per mapping. For a supervisor with several roles,
                    // RoleName comes from whichever joined row is returned first.
                    var ur = await (from u in _identityContext.Users
                                    join r in _identityContext.UserRoles on u.Id equals r.UserId
                                    select new { User = u, Role = r })
                                  .Join(_identityContext.Roles, ur => ur.Role.RoleId, r => r.Id,
                                  (ur, r) =>
                                  new
                                  {
                                      ur.User.FirstName,
                                      ur.User.LastName,
                                      ur.User.Id,
                                      r.Name,
                                      ur.User.Email,
                                  }).FirstOrDefaultAsync(x=>x.Id==user.SupervisorUserId);

                    // If the supervisor's user record is missing, ur is null and the entry keeps
                    // only its id.
                    var res = new MappedUsersDTO()
                    {
                        FirstName = ur?.FirstName,
                        LastName = ur?.LastName,
                        Id = user.SupervisorUserId,
                        RoleName = ur?.Name
                    };
                    supervisors.Add(res);
                }
                // The list is empty, not null, when the initiator has no mappings.
                return ApplicationConstants.SuccessMessage<List<MappedUsersDTO>>(supervisors, "Successful");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured on GetUsersMappedToInitiators");
                return ApplicationConstants.FailureMessage<List<MappedUsersDTO>>(null, "An error occured");
            }
        }

        /// <summary>
        /// Adds one mapping row per supervisor in the request, keyed by the (initiator, supervisor)
        /// pair. A pair that already exists is skipped but still counted as processed. The result
        /// is 1 when the list was non-empty and -1 otherwise.
        /// </summary>
        public async Task<Response<int>> MapUser(MapUserDTO request)
        {
            try
            {

                //We do not allow duplication here
                if (request != null && request.SupervisorsDetail.Count > 0)
                {
                    // Counts inserted rows plus rows that were already present, and is compared
                    // with the request size at the end.
                    int processedRecord = 0;
                    foreach (var item in request.SupervisorsDetail)
                    {
                        // Checked against the database before each insert. If the same supervisor
                        // appears twice in one request, the first copy is saved, and the second
                        // copy then finds that row and counts as already mapped.
                        var userIsMapped = await _context.UserMapping.AnyAsync(x => x.InitiatorUserId == request.InitiatorUserId && x.SupervisorUserId == item.SuperviorUserId);
                        if (userIsMapped == false)
                        {                         
                            var user = new UserMapping()
                            {
                                InitiatorUserId = request.InitiatorUserId,
                                SupervisorUserId = item.SuperviorUserId,
                             
                            };
                   // If SupervisorType is neither Authorizer nor Validator, neither flag is set
                   // here and both keep the entity's defaults.
                   if (item.SupervisorType == Roles.Authorizer)
                            {
                                user.IsSupervisorAnAuthorizer = true;
                                user.IsSupervisorAValidator = false;
                            }
                            if (item.SupervisorType == Roles.Validator)
                            {
                                user.IsSupervisorAnAuthorizer = false;
                                user.IsSupervisorAValidator = true;
                            }
                            await _context.UserMapping.AddAsync(user);
                            // Each row is saved on its own. If a later item throws, the rows saved
                            // earlier remain and the catch block returns -1.
                            if (await _context.SaveChangesAsync() > 0)
                            {                                
                                processedRecord++;
                            }
                        }
                        else
                        {
                           
                            // An existing mapping counts as success, so a repeated request still
                            // reports Successful.
                            processedRecord++;
                        }

                    }
                    // For example, three supervisors with one already mapped and two saved give 3
                    // == 3, so the result is Successful.
                    if (request.SupervisorsDetail.Count == processedRecord)
                    {
                        return ApplicationConstants.SuccessMessage<int>(1, "Successful");
                    }
                    else
                    {
                        // A partial result is still a success response with data 1; only the
                        // message differs.
                        return ApplicationConstants.SuccessMessage<int>(1, "Not all records were processed");
                    }

                }
                else
                {
                    // Covers a null request and an empty supervisor list. A null SupervisorsDetail
                    // throws instead, which the catch block turns into a failure response.
                    return ApplicationConstants.SuccessMessage<int>(-1, "all fields are required");
                }
              
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured on MapUser");
                // -1 also marks failure in the data value, matching the validation branch.
                return ApplicationConstants.FailureMessage<int>(-1, "An error occured");
            }
        }

        /// <summary>
        /// Removes the mapping for each (initiator, supervisor) pair in the request, mirroring
        /// MapUser's counting and return values.
        /// </summary>
        public async Task<Response<int>> UnmapUser(MapUserDTO request)
        {
            try
            {

                if (request != null && request.SupervisorsDetail.Count > 0)
                {
                    int processedRecord = 0;
                    foreach (var item in request.SupervisorsDetail)
                    {
                        // Only the first matching row is removed per item. MapUser's duplicate
                        // check keeps at most one row per pair.
                        var userIsMapped = await _context.UserMapping.FirstOrDefaultAsync(x => x.InitiatorUserId == request.InitiatorUserId && x.SupervisorUserId == item.SuperviorUserId);
                        if (userIsMapped != null)
                        {
                            _context.UserMapping.Remove(userIsMapped);
                            if (await _context.SaveChangesAsync() > 0)
                            { 
                                processedRecord++;
                            }
                        }
                        else
                        { 
                            // A pair that is not mapped counts as processed, so unmapping twice
                            // still reports Successful.
                            processedRecord++;
                        }
                    }
                    if (request.SupervisorsDetail.Count == processedRecord)
                    {
                        return ApplicationConstants.SuccessMessage<int>(1, "Successful");
                    }
                    else
                    {
                        return ApplicationConstants.SuccessMessage<int>(1, "Not all records were processed");
                    }
                }
                else
                {
                    return ApplicationConstants.SuccessMessage<int>(-1, "all fields are required");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured on UnmapUser");
                return ApplicationConstants.FailureMessage<int>(-1, "An error occured");
            }
        }

        /// <summary>
        /// Creates or updates the approval configuration for a module, keyed by ModuleId, and
        /// returns its ModuleApprovalId. A missing module gives a not-found response with -1.
        /// </summary>
        public async Task<Response<int>> UpdateModule(UpdateModuleApprovalDTO request)
        {
            try
            {

                //We do not allow duplication here
                if (await _modulerepository.GetByIdAsync(request.ModuleId) == null)
                {
                    return ApplicationConstants.NotFoundMessage<int>(-1, "Module does not exist");
                }
                // Takes the first configuration row for the module; the create path below adds one
                // only when none exists.
                var existingsetting = await _context.ModuleApprovalConfig.Where(x => x.ModuleId == request.ModuleId).FirstOrDefaultAsync();
                if (existingsetting == null)
                {
                    // Only the create path stamps CreatedBy and CreatedOn, using local time from
                    // DateTime.Now.
                    var modulesetting = _mapper.Map<ModuleApprovalConfig>(request);
                    modulesetting.CreatedBy = _authservice.Email;
                    modulesetting.CreatedOn = DateTime.Now;
                    await _context.ModuleApprovalConfig.AddAsync(modulesetting);
                    await _context.SaveChangesAsync();                  
                    // The id is read after saving because EF Core writes store-generated keys back
                    // into the added entity.
                    return ApplicationConstants.SuccessMessage<int>(modulesetting.ModuleApprovalId, "Update was successful");
                }
                else
                {
                    //Update
                    existingsetting.UpdatedBy = _authservice.Email;
                    // The update path copies each setting field from the request but leaves
                    // CreatedBy and CreatedOn unchanged.
                    existingsetting.NoOfAuthorizersRequired = request.NoOfAuthorizersRequired;
                    existingsetting.NoOfCheckersRequired = request.NoOfCheckersRequired;
                    existingsetting.ModuleId = request.ModuleId;
                    existingsetting.IsActive = request.IsActive;
                    existingsetting.MappedUsers = request.MappedUsers;
                    existingsetting.IsApprovalSequence = request.IsApprovalSequence;
                    existingsetting.LastUpdated = DateTime.Now;
                    // The entity is already tracked from the query, and Update marks all its
                    // properties as modified for the save.
                    _context.ModuleApprovalConfig.Update(existingsetting);
                    await _context.SaveChangesAsync();
                    return ApplicationConstants.SuccessMessage<int>(existingsetting.ModuleApprovalId, "Update was successful");
                }


            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, "An error has occured");
                // Any failure, including a null request, is logged and returned as a failure
                // response with -1.
                return ApplicationConstants.FailureMessage<int>(-1, "An error occured");
            }
        }
    }
}
