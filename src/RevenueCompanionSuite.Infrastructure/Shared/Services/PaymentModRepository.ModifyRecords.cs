/*
 * Stages edit requests for central bank account records and for payments as new rows instead of
 * changing the originals. Both methods follow the same path. They confirm that an approval
 * configuration exists for the module whose code is _modulecode.Modification and record the
 * caller's full name from the identity store. They then compare each submitted field with its
 * existing value and store only the changed fields as a JSON object, along with a "+"-joined list
 * of their names. A request that changes nothing is refused before anything is added to the
 * context. Any exception is logged and returned as a failed Response whose message is the
 * exception text.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        /// <summary>
        /// Stages a change to a central bank account record (bank, account name or number) instead
        /// of editing it in place; only fields that differ from the submitted existing record are
        /// kept in the staged row.
        /// </summary>
        public async Task<Response<string>> CreateCentralBankModifyRecord(ModifyStagingRecordDTO paymentModify) {
            Response<string> res = new Response<string>();
            try
            {
                // The query result is used only to check that a matching configuration exists; if
                // several rows match, FirstOrDefaultAsync takes whichever one the database returns
                // first.
                var ModuleSetingApproval = await (from c in _context.ModuleApprovalConfig
                                                  join m in _context.Module on c.ModuleId equals m.ModuleId
                                                  where m.Code == _modulecode.Modification
                                                  select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence }).FirstOrDefaultAsync();
                if (ModuleSetingApproval == null)
                    return ApplicationConstants.FailureMessage("Approval Setting not configured for this app module");
                // The existing values are read from the submitted ExistingRecord, and each
                // ModifyRecord value below is compared against them.
                dynamic existing = new ExpandoObject();
                dynamic modified = new ExpandoObject();
                // The staged row receives the existing snapshot, the reason and the creator. Of
                // the changed values, only BankCode is also copied onto a column of its own.
                CentralBankModifierStaging newRecord = new CentralBankModifierStaging();
                existing.RevenueName = paymentModify.ExistingRecord.RevenueName;
                existing.BankCode = paymentModify.ExistingRecord.BankCode;
                existing.BankName = paymentModify.ExistingRecord.BankName;
                existing.AccountName = paymentModify.ExistingRecord.AccountName;
                existing.AccountNumber = paymentModify.ExistingRecord.AccountNumber;
                newRecord.ExistingDetails = JsonSerializer.Serialize(existing);
                newRecord.Reason = paymentModify.ModifyRecord.Reason;
                // _caller is matched against the identity user Id. If no user matches, fetched is
                // null and building CreatedBy throws, which the catch turns into a failed
                // response.
                var fetched = await (from c in _indentitycontext.Users
                                     where c.Id == _caller
                                     select new { c.FirstName, c.LastName }).FirstOrDefaultAsync();
                newRecord.CreatedBy = fetched.FirstName + " " + fetched.LastName;
                List<string> columnNames = new List<string>();
                // A field counts as changed only when the new value is non-empty and differs from
                // the existing one by case-sensitive string equality, so an empty value can never
                // clear a field. The raw input is compared but the trimmed value is stored, so
                // "Zenith " against "Zenith" counts as a change and stores "Zenith".
                if (!string.IsNullOrEmpty(paymentModify.ModifyRecord.BankName) && !paymentModify.ModifyRecord.BankName.Equals(existing.BankName))
                {
                    modified.BankName = paymentModify.ModifyRecord.BankName.Trim();
                    columnNames.Add("BankName");
                }
                if (!string.IsNullOrEmpty(paymentModify.ModifyRecord.BankCode) && !paymentModify.ModifyRecord.BankCode.Equals(existing.BankCode))
                {
                    modified.BankCode = paymentModify.ModifyRecord.BankCode.Trim();
                    newRecord.BankCode = paymentModify.ModifyRecord.BankCode.Trim();
                    columnNames.Add("BankCode");
                }
                if (!string.IsNullOrEmpty(paymentModify.ModifyRecord.AccountName) && !paymentModify.ModifyRecord.AccountName.Equals(existing.AccountName))
                {
                    modified.AccountName = paymentModify.ModifyRecord.AccountName.Trim();
                    columnNames.Add("AccountName");
                }
                if (!string.IsNullOrEmpty(paymentModify.ModifyRecord.AccountNumber) && !paymentModify.ModifyRecord.AccountNumber.Equals(existing.AccountNumber))
                {
                    modified.AccountNumber = paymentModify.ModifyRecord.AccountNumber.Trim();
                    columnNames.Add("AccountNumber");
                }                
                // columnNames doubles as the change counter. When no field differs, the method
                // returns here and nothing is added to the context.
                if (columnNames.Count < 1)
                {
                    res.Succeeded = false;
                    res.Message = "No changes was made, kindly ensure you modified neccessary field to complete this action";
                    return res;
                }
                // Names follow the fixed order of the checks above, so changing AccountNumber and
                // BankName gives "BankName+AccountNumber". ModifiedDetails holds only those keys,
                // so its JSON shape varies from request to request.
                newRecord.ModifiedField = string.Join("+", columnNames.ToArray());
                newRecord.ModifiedDetails = JsonSerializer.Serialize(modified);                
                _context.CentralBankModifierStaging.Add(newRecord);
                // When SaveChangesAsync reports zero rows written, res is returned without
                // Succeeded or Message being set in this method.
                if (await _context.SaveChangesAsync() > 0) {                    
                    res.Succeeded = true;
                    res.Message = "Record save successfully";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on CreateCentralBankModifyRecord");
                res.Succeeded = false;
                res.Message = ex.Message;
            }
            return res;
        }       

       
        public async Task<Response<string>> CreatePaymentModifyRecord(PaymentDTO payment)
        {
            Response<string> res = new Response<string>();
            try
            {
                var ModuleSetingApproval = await (from c in _context.ModuleApprovalConfig
                                                  join m in _context.Module on c.ModuleId equals m.ModuleId
                                                  where m.Code == _modulecode.Modification
                                                  select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence }).FirstOrDefaultAsync();
                if (ModuleSetingApproval == null)
                    return ApplicationConstants.FailureMessage("Approval Setting not configured for this app module");
                // Blocks a new request for a PaymentRefNo while an earlier one is still open,
                // meaning its status is anything other than Authorized or Rejected. Once the
                // earlier request is finished either way, a new one is accepted.
                var approval = _context.Payment.Any(x => payment.PaymentRefNo.Equals(x.PaymentRefNo) && x.StatusId != (int)ApprovalStatus.Authorized && x.StatusId != (int)ApprovalStatus.Rejected);
                if (approval)
                {
                    res.Succeeded = false;
                    res.Message = "This request is already under process, kindly wait while the approval and authorization is completed";
                    return res;
                }
                // As in the central bank method, a caller with no matching user row leaves fetched
                // null, and the exception ends in the catch.
                var fetched = _indentitycontext.Users.FirstOrDefault(i => _caller == i.Id);
                Payment newRecord = new Payment();
                dynamic modified = new ExpandoObject();
                newRecord.PaymentRefNo = payment.PaymentRefNo;
                // The whole PaymentSearchRecord is serialized as the existing snapshot, rather
                // than a chosen set of fields.
                newRecord.ExistingDetails = JsonSerializer.Serialize(payment.PaymentSearchRecord);
                newRecord.Reason = payment.Reason;
                newRecord.CreatedBy = fetched.FirstName + " " + fetched.LastName;
                newRecord.PayerName = payment.PaymentSearchRecord.PayerName;
                // When NoOfCheckersRequired is 0, the request starts as Checked and skips the
                // checker stage; when it is 2, it starts as Pending. The required counts are
                // copied onto the row, so it keeps the settings that were in force when it was
                // created.
                newRecord.StatusId = ModuleSetingApproval.NoOfCheckersRequired > 0 ? (int)ApprovalStatus.Pending : (int)ApprovalStatus.Checked;
                newRecord.NoOfAuthorizersRequired = ModuleSetingApproval.NoOfAuthorizersRequired;
                newRecord.NoOfCheckersRequired = ModuleSetingApproval.NoOfCheckersRequired;
                List<string> columnNames = new List<string>();
                if (!string.IsNullOrEmpty(payment.PaymentEditRecord.PayerName) && !payment.PaymentEditRecord.PayerName.Equals(payment.PaymentSearchRecord.PayerName))
                {
                    modified.PayerName = payment.PaymentEditRecord.PayerName.Trim();
                    columnNames.Add("PayerName");
                }
                if (!string.IsNullOrEmpty(payment.PaymentEditRecord.PayerAddress) && !payment.PaymentEditRecord.PayerAddress.Equals(payment.PaymentSearchRecord.PayerAddress))
                {
                    modified.PayerAddress = payment.PaymentEditRecord.PayerAddress.Trim();
                    columnNames.Add("PayerAddress");
                }
                // PaymentPeriod is stored as submitted, without the trimming applied to the payer
                // fields.
                if (!string.IsNullOrEmpty(payment.PaymentEditRecord.PaymentPeriod) && !payment.PaymentEditRecord.PaymentPeriod.Equals(payment.PaymentSearchRecord.PaymentPeriod))
                {
                    modified.PaymentPeriod = payment.PaymentEditRecord.PaymentPeriod;
                    columnNames.Add("PaymentPeriod");
                }
                // A revenue change is detected from RevenueName alone. The revenue code, agency
                // code and agency name are stored with it as a serialized string, so
                // ModifiedDetails ends up holding JSON text nested inside JSON under the Revenue
                // key.
                if (!string.IsNullOrEmpty(payment.PaymentEditRecord.RevenueName) && !payment.PaymentEditRecord.RevenueName.Equals(payment.PaymentSearchRecord.RevenueName))
                {
                    dynamic Revenue = new ExpandoObject();
                    Revenue.RevenueCode = payment.PaymentEditRecord.RevenueCode;
                    Revenue.RevenueName = payment.PaymentEditRecord.RevenueName;
                    Revenue.AgencyCode = payment.PaymentEditRecord.AgencyCode;
                    Revenue.AgencyName = payment.PaymentEditRecord.AgencyName;
                    modified.Revenue = JsonSerializer.Serialize(Revenue);
                    columnNames.Add("RevenueName");
                }               
                if (columnNames.Count < 1)
                {
                    res.Succeeded = false;
                    res.Message = "No changes was made, kindly ensure you modified neccessary field to complete this action";
                    return res;
                }
                newRecord.ModifiedField = string.Join("+", columnNames.ToArray());
                newRecord.ModifiedDetails = JsonSerializer.Serialize(modified);
                await _context.Payment.AddAsync(newRecord);
                // The document row is saved in a second SaveChangesAsync after the payment insert,
                // so newRecord.PaymentId already holds the key assigned on insert. If this second
                // save throws, the payment row stays saved while the catch reports failure.
                if (await _context.SaveChangesAsync() > 0)
                {                   
                    // An attachment is optional: with no DocumentFile, only the payment row is
                    // written and the request still reports success.
                    if (payment.Document.DocumentFile != null)
                    {
                        PaymentDocument doc = new PaymentDocument()
                        {
                            PaymentId = newRecord.PaymentId,
                            DocumentFile = payment.Document.DocumentFile,
                            DocumentName = payment.Document.DocumentName,
                            DocumentType = payment.Document.DocumentType
                        };
                        await _context.PaymentDocument.AddAsync(doc);
                        await _context.SaveChangesAsync();
                    }                   
                    res.Succeeded = true;
                    res.Message = "Record save successfully";
                }
                newRecord = null;
            }
            catch (Exception ex)
            {
                // The exception message is also returned to the caller in res.Message.
                Log.Error(ex.Message, "An error has occured on CreatePaymentModifyRecord");
                res.Succeeded = false;
                res.Message = ex.Message;
            }
            return res;
        }      
    }
}
