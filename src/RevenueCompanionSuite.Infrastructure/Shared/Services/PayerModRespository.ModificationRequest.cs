/*
 * Turns a submitted payer edit into a stored modification request that waits for approval. It
 * reads the approval settings for the modification module and refuses the request if the same
 * payer UTIN already has one open. It then compares each edited field with the existing record and
 * keeps only the values that differ. The changed values are stored as JSON in ModifiedDetails and
 * their labels in ModifiedField, next to the serialized original record in ExistingDetails. The
 * payer row and an optional attached document are saved in one database transaction, and any
 * exception is logged and returned as a failed response carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Domain.Entities.Setting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Infrastructure.Shared.Helpers;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using System.Text.Json;
using RevenueCompanionSuite.Infrastructure.Identity.Services;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        /// <summary>
        /// Succeeded is true only after the commit; early failures are a missing approval setting,
        /// an open request for the same UTIN, an invalid email, or no detected changes.
        /// </summary>
        public async Task<Response<string>> InsertModificationRequest(PayerDTO payer)
        {

            try
            {
                 // Joins approval settings to modules and takes the first row whose module Code
                 // equals _modulecode.Modification; its checker and authorizer counts are copied
                 // onto the new request below.
                 var mods = await (from c in _context.ModuleApprovalConfig
                                join m in _context.Module on c.ModuleId equals m.ModuleId
                                select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired,c.NoOfCheckersRequired,c.IsApprovalSequence }
                                    ).FirstOrDefaultAsync(c => c.Code.Equals(_modulecode.Modification));

                if (mods == null)
                return ApplicationConstants.FailureMessage("Approval Setting not configured for this app module");

                 // A request counts as open while its status is anything other than Rejected or
                 // Approved, so a payer with a Pending or Accepted request cannot get a second
                 // one.
                 var exist = _context.Payer.Any(x => payer.PayerUtinNo.Equals(x.PayerUtin) && x.StatusId != (int)StatusCode.Rejected && x.StatusId != (int)StatusCode.Approved);
               if (exist){
                    return new Response<string>{Succeeded = false,Message = "This request is already under process, kindly wait while the approval and authorization is completed" };
               }



               // _caller is matched against the identity user Id, and that user's first and last
               // name become CreatedBy.
               var caller = _indentitycontext.Users.FirstOrDefault(i=>i.Id == _caller);

                // The status starts as Pending when at least one checker is required and as
                // Accepted when NoOfCheckersRequired is 0.
                var create = new Payer
                {
                    PayerUtin = payer.PayerUtinNo,
                    ExistingDetails = JsonSerializer.Serialize(payer.PayerSearchRecord),
                    PayerType = payer.PayerType,
                    CreatedBy = $"{caller.FirstName} {caller.LastName}",
                    PayerName = payer.PayerSearchRecord.PayerName,
                    Reason = payer.Reason,
                    StatusId = mods.NoOfCheckersRequired > 0 ? (int)StatusCode.Pending : (int)StatusCode.Accepted,
                    NoOfAuthorizersRequired = mods.NoOfAuthorizersRequired,
                    NoOfCheckersRequired = mods.NoOfCheckersRequired,
                };

                // editedDetails collects readable labels in the order the fields are checked;
                // editProps is an ExpandoObject, so only changed fields become properties and only
                // those keys appear in the serialized JSON. For example, editing only Surname and
                // Email gives ModifiedField "Surname+Email" and ModifiedDetails holding just those
                // two keys.
                var editedDetails = new List<string>();
                dynamic editProps = new System.Dynamic.ExpandoObject();
            
                // Each string field follows the same pattern: a null or empty edited value means
                // "not edited", so a field cannot be cleared this way; otherwise the untrimmed
                // value is compared through ObjectEqual.isEqual, and only the stored value is
                // trimmed.
                if (!string.IsNullOrEmpty(payer.PayerEditRecord.CourtesyTitle) && !ObjectEqual.isEqual(payer.PayerEditRecord.CourtesyTitle, payer.PayerSearchRecord.CourtesyTitle)){
                    editProps.CourtesyTitle = payer.PayerEditRecord.CourtesyTitle.Trim();
                    editedDetails.Add("Courtesy Title");
                }

                if (!string.IsNullOrEmpty(payer.PayerEditRecord.FirstName) && !ObjectEqual.isEqual(payer.PayerEditRecord.FirstName, payer.PayerSearchRecord.FirstName)){
                    editProps.FirstName = payer.PayerEditRecord.FirstName.Trim();
                     editedDetails.Add("First Name");
                }

                if (!string.IsNullOrEmpty(payer.PayerEditRecord.Surname) && !ObjectEqual.isEqual(payer.PayerEditRecord.Surname, payer.PayerSearchRecord.Surname)){
                    editProps.Surname = payer.PayerEditRecord.Surname.Trim();
                     editedDetails.Add("Surname");
                }

                 if (!string.IsNullOrEmpty(payer.PayerEditRecord.OtherName) && !ObjectEqual.isEqual(payer.PayerEditRecord.OtherName, payer.PayerSearchRecord.OtherName)){
                    editProps.OtherName = payer.PayerEditRecord.OtherName.Trim();
                     editedDetails.Add("Other Name");
                }

                
                if (!string.IsNullOrEmpty(payer.PayerEditRecord.JtbTin) && !ObjectEqual.isEqual(payer.PayerEditRecord.JtbTin, payer.PayerSearchRecord.JtbTin)){
                    editProps.JtbTin = payer.PayerEditRecord.JtbTin.Trim();
                     editedDetails.Add("JtbTin");
                }

                 // The corporate fields are checked only when PayerType is not exactly "Ind", so
                 // any other value, null included, takes this branch.
                 if(payer.PayerType != "Ind"){

                    if (!string.IsNullOrEmpty(payer.PayerEditRecord.PayerName) && !ObjectEqual.isEqual(payer.PayerEditRecord.PayerName, payer.PayerSearchRecord.PayerName)){
                        editProps.PayerName = payer.PayerEditRecord.PayerName.Trim();
                        editedDetails.Add("Corporate Name");
                    }

                    if (!string.IsNullOrEmpty(payer.PayerEditRecord.ContactName) && !ObjectEqual.isEqual(payer.PayerEditRecord.ContactName, payer.PayerSearchRecord.ContactName)){
                        editProps.ContactName = payer.PayerEditRecord.ContactName.Trim();
                        editedDetails.Add("Contact Person Name");
                    }

                    // The contact email is validated only when it differs from the existing one,
                    // and an invalid value ends the whole request before anything is saved.
                    if (!string.IsNullOrEmpty(payer.PayerEditRecord.ContactPersonEmail) && !ObjectEqual.isEqual(payer.PayerEditRecord.ContactPersonEmail, payer.PayerSearchRecord.ContactPersonEmail)){
                        if (!IsValidEmail(payer.PayerEditRecord.ContactPersonEmail)){
                            return new Response<string>{ Succeeded = false,  Message = $"Invalid Contact Person Email provided - {payer.PayerEditRecord.ContactPersonEmail}" };
                        }
                        editProps.ContactPersonEmail = payer.PayerEditRecord.ContactPersonEmail.Trim();
                        editedDetails.Add("Contact Person Email");
                    }

                    // When the existing record has no IsParent value, the edited IsParent is
                    // recorded as a change regardless of its value, so such a non-"Ind" request
                    // always has at least "Main Agent" and passes the no-changes check.
                    if (payer.PayerSearchRecord.IsParent != null){
                        if (!ObjectEqual.isEqual(payer.PayerEditRecord.IsParent.ToString(), payer.PayerSearchRecord.IsParent)){
                            editProps.IsParent = payer.PayerEditRecord.IsParent;
                            editedDetails.Add("Main Agent");
                        }
                    }else{
                         editProps.IsParent = payer.PayerEditRecord.IsParent;
                         editedDetails.Add("Main Agent");
                    }
                }

                // BusinessTypeId counts only when it has a value; BusinessTypeName is copied along
                // with it without its own comparison.
                if(payer.PayerEditRecord.BusinessTypeId.HasValue && !ObjectEqual.isEqual(payer.PayerEditRecord.BusinessTypeId,payer.PayerSearchRecord.BusinessTypeId)){
                     editProps.BusinessTypeId = Convert.ToInt32(payer.PayerEditRecord.BusinessTypeId);
                     editProps.BusinessTypeName = payer.PayerEditRecord.BusinessTypeName;
                     editedDetails.Add("Business Type");
                }

                if (!string.IsNullOrEmpty(payer.PayerEditRecord.Address) && !ObjectEqual.isEqual(payer.PayerEditRecord.Address, payer.PayerSearchRecord.Address)){
                    editProps.Address = payer.PayerEditRecord.Address.Trim();
                    editedDetails.Add("Address");
                }

                if (!string.IsNullOrEmpty(payer.PayerEditRecord.TelephoneNumber) && !ObjectEqual.isEqual(payer.PayerEditRecord.TelephoneNumber, payer.PayerSearchRecord.TelephoneNumber)){
                    editProps.TelephoneNumber = payer.PayerEditRecord.TelephoneNumber.Trim();
                     editedDetails.Add("TelephoneNumber");
                }

                if (!string.IsNullOrEmpty(payer.PayerEditRecord.Email) && !ObjectEqual.isEqual(payer.PayerEditRecord.Email, payer.PayerSearchRecord.Email)){
                    if (!IsValidEmail(payer.PayerEditRecord.Email)){
                        return new Response<string>{ Succeeded = false,  Message = $"Invalid email provided - {payer.PayerEditRecord.Email}" };
                    }
                    editProps.Email = payer.PayerEditRecord.Email.Trim();
                    editedDetails.Add("Email");
                }

                // Change detection uses only the office name, and the office ID is carried along
                // with it, so a new ID under the same name is not recorded.
                if (!string.IsNullOrEmpty(payer.PayerEditRecord.RevenueOfficeName) && !ObjectEqual.isEqual(payer.PayerEditRecord.RevenueOfficeName, payer.PayerSearchRecord.RevenueOfficeName)){
                    editProps.RevenueOfficeName = payer.PayerEditRecord.RevenueOfficeName.Trim();
                    editProps.RevenueOfficeID = payer.PayerEditRecord.RevenueOfficeID;
                    editedDetails.Add("Tax Office");
                }

                // Lga and Town have no empty check: any difference that isEqual reports, including
                // an edited value missing where the existing one is set, records the ID together
                // with its name.
                if (!ObjectEqual.isEqual(payer.PayerEditRecord.LgaId, payer.PayerSearchRecord.LgaId)){
                    editProps.LgaId = payer.PayerEditRecord.LgaId;
                    editProps.LgaName = payer.PayerEditRecord.LgaName;
                    editedDetails.Add("Lga");
                }

                if (!ObjectEqual.isEqual(payer.PayerEditRecord.TownId, payer.PayerSearchRecord.TownId)){
                    editProps.TownId = payer.PayerEditRecord.TownId;
                    editProps.TownName = payer.PayerEditRecord.TownName;
                    editedDetails.Add("Town");
                }


                // An empty label list means no field differed, and nothing is written to the
                // database.
                if (editedDetails.Count < 1){
                    return new Response<string>{Succeeded = false,Message = "No changes was made, kindly ensure you modified necessary field to complete this action" };
                }

                // Labels are joined with "+", and editProps is serialized with whatever properties
                // were added above.
                create.ModifiedField = string.Join("+", editedDetails.ToArray());
                create.ModifiedDetails = JsonSerializer.Serialize(editProps);
              
                // The transaction is disposed when the method exits, so if CommitAsync is never
                // reached the payer and document inserts are rolled back together.
                using var transaction = _context.Database.BeginTransaction();
                await _context.Payer.AddAsync(create);
                var cnt = await _context.SaveChangesAsync();
                // cnt is the number of rows written by the first save; if it is 0, the code skips
                // the document and the commit and falls through to the bare response below.
                if (cnt > 0){

                    // The ?. lets a null Document skip the attachment, and a Document whose
                    // DocumentFile is null is skipped as well.
                    if (payer.Document?.DocumentFile != null){
                       

                        var doc = new PayerDocument();
                        // PayerId is only filled in by the first SaveChangesAsync, so the document
                        // has to be added after the payer row is saved. If the document save
                        // fails, the transaction is not committed, so the payer row is not kept
                        // and the catch reports an error.
                        doc.PayerId = create.PayerId;
                        doc.DocumentFile = payer.Document.DocumentFile;
                        doc.DocumentName = payer.Document.DocumentName;
                        doc.DocumentType = payer.Document.DocumentType;
                       
                        await _context.PayerDocument.AddAsync(doc);
                        await _context.SaveChangesAsync();
                    } 
                    
                    // The commit happens only after both saves have completed, so a stored request
                    // always comes with its document when one was supplied.
                    await transaction.CommitAsync();
                    return new Response<string>{ Succeeded = true,  Message = "Record save successfully" };
                }
                // Reached only when the first save reports zero rows; the response is returned
                // with no fields set, so no message is given.
                return new Response<string>();
            } catch (Exception e) {
                // Every failure, from the module lookup to either save, ends here, and the raw
                // exception message is passed back to the caller in the response.
                Log.Error(e, "An error has occurred on CreatePayerModifyRecord");
                return new Response<string>{ Succeeded = false,  Message = $"{e.Message}" };
            }
        }      
    }
}
