/*
 * Gathers everything recorded against one payment id: the matching payment rows, a projection of
 * their approval details, and the first matching payment document. The three queries run one after
 * another on the shared _context and are packed into a dictionary returned as the Data of a
 * Response. Any exception is logged and turned into an unsuccessful response carrying the
 * exception message instead of being rethrown.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        #region Personal
        
        public async Task<Response<object>> GetPaymentModifiedRecordByPaymentId(string paymentId)
        {
            var response = new Response<object>();
            try
            {
                Dictionary<string, object> KeyValuePairs = new Dictionary<string, object>();
                var payment = await _context.Payment.AsQueryable().Where(x => x.PaymentId.Equals(paymentId)).ToListAsync();
                // Only the listed fields are returned, with CreatedBy exposed under the key name
                // fullName.
                var approvalDetails = await _context.PaymentApprovalDetail.Where(p => p.PaymentId == paymentId).Select(p => new {p.PaymentApprovalId, p.PaymentId, p.Comment, p.RoleName, fullName = p.CreatedBy, p.CreatedOn, p.ActedUponOn }).ToListAsync();
                // Yields null when no document matches, and only the first match is kept.
                var paymntDocument = await _context.PaymentDocument.FirstOrDefaultAsync(x=>x.PaymentId.Equals(paymentId));

                
                // Unless payment rows and a document both exist, "document" holds an empty string,
                // so callers always receive all three keys.
                if (payment.Count > 0 && paymntDocument != null)
                {
                    KeyValuePairs.Add("payment", payment);
                    KeyValuePairs.Add("approvalDetails", approvalDetails);
                    KeyValuePairs.Add("document", paymntDocument);
                }
                else
                {

                    KeyValuePairs.Add("payment", payment);
                    KeyValuePairs.Add("approvalDetails", approvalDetails);
                    KeyValuePairs.Add("document", "");
                }

                response.Succeeded = true;
                response.Data = KeyValuePairs;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on GetPaymentModifiedRecordByPaymentId");
                // Data stays unset on failure, so callers should check Succeeded first.
                response.Succeeded = false;
                response.Message = ex.Message;
            }

            return response;
        }
        
        #endregion
    }
}
