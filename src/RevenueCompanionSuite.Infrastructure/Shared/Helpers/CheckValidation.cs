/*
 * Validates a payment against an assessment before the payment is normalised.
 * AssessmentPaymentCheck starts three lookups at once: the payment in the reconcile store, the
 * unreversed payment in the ICMA store, and the assessment. It awaits all three, then applies its
 * checks in a fixed order and returns the first failure. Success comes only when every check
 * passes. PerformPaymentRefCheck is a separate check that only tests whether a payer UTIN is
 * present.
 */
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Wrappers;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RevenueCompanionSuite.Domain.ExternalEntities;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace RevenueCompanionSuite.Infrastructure.Shared.Helpers
{
    public class CheckValidation
    {
        /// <summary>
        /// Each lookup uses its own context, so the three queries running at the same time never
        /// share one context.
        /// </summary>
        private readonly IReconcileContext _reconcileContext;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly AssessmentsContext _assessmentsContext;
        private readonly ILogger<string> _logger;

        public CheckValidation(IReconcileContext reconcileContext,
                                IcmaCollectionContext icmaCollectionContext, 
                                AssessmentsContext assessmentsContext,

                                ILogger<string> logger)
        {
            _reconcileContext = reconcileContext;

            _icmaCollectionContext = icmaCollectionContext;
            _assessmentsContext = assessmentsContext;


            _logger = logger;
        }

        /// <summary>
        /// Fails when PayerUtin is null or empty, and passes otherwise. No data is looked up.
        /// </summary>
        public Response<string> PerformPaymentRefCheck(string PayerUtin)
        {
            if (string.IsNullOrEmpty(PayerUtin))
            {
                return ApplicationConstants.FailureMessage($"This payment is yet to be normalized, kindly Normalize and try again");
            }

            return ApplicationConstants.SuccessMessage($"Verification Passed", null);
        }

        /// <summary>
        /// yearChecker is the largest allowed difference between the current year and the
        /// assessment's tax year.
        /// </summary>
        public async Task<Response<string>> AssessmentPaymentCheck(string paymentRef, string AssessmentRefNo, int yearChecker)
        {
            try
            {
                var PaymentDetail = _reconcileContext.Collection
               .Select(x => new
               {
                   x.PaymentDate,
                   x.PaymentRefNumber,
                   PayerUtin = x.PayerId,
                   x.RevenueCode
               })
               .FirstOrDefaultAsync(c => (c.PaymentRefNumber.ToLower() == paymentRef.ToLower().Trim()));


                // Only unreversed records count here, so a reversed record leaves this null.
                var PaymentDetailIcma = _icmaCollectionContext.CollectionReports
                  .Select(x => new
                  {
                      x.PaymentDate,
                      x.PaymentRefNumber,
                      x.IsReversed,
                      x.PayerUtin,
                      x.RevenueCode,
                      x.IsDateExtended
                  })
                  .FirstOrDefaultAsync(c => c.PaymentRefNumber == paymentRef && c.IsReversed == false);



                var AssessmentRef = _assessmentsContext.Assessment
               .Select(x => new
               {
                   x.DateCreated,
                   x.AssessmentRefNo,
                   x.RevenueCode,
                   x.IsReversed,
                   x.Platformcode,
                   x.TaxYear,
                   x.AgentUtin
               })
               .FirstOrDefaultAsync(c => c.AssessmentRefNo == AssessmentRefNo);




                // If any query faults, this await throws, and the catch block logs and rethrows
                // the error.
                await Task.WhenAll(PaymentDetail, PaymentDetailIcma, AssessmentRef);



                if (PaymentDetail.IsCompletedSuccessfully && PaymentDetailIcma.IsCompletedSuccessfully && AssessmentRef.IsCompletedSuccessfully)
                {
                    // A payment is accepted if either store holds it. It is rejected only when
                    // both lookups come back empty.
                    if (PaymentDetail.Result is null && PaymentDetailIcma.Result is null)
                    {
                        return ApplicationConstants.FailureMessage("No record found for payment ref number specified");
                    }

                    if (AssessmentRef.Result is null)
                    {
                        return ApplicationConstants.FailureMessage("No Assessment Reference Number found");
                    }

                    var PaymentDate = (PaymentDetail.Result != null) ? PaymentDetail.Result.PaymentDate
                                                                      : PaymentDetailIcma.Result.PaymentDate;

                    var RevenueCode = (PaymentDetail.Result != null) ? PaymentDetail.Result.RevenueCode
                                                                     : PaymentDetailIcma.Result.RevenueCode;

                    // The owner check runs only when an ICMA record exists. It compares the
                    // assessment's AgentUtin with the ICMA payer, ignoring case.
                    if (AssessmentRef.Result is not null && PaymentDetailIcma.Result is not null && !string.Equals(AssessmentRef.Result.AgentUtin.ToLower(), PaymentDetailIcma.Result.PayerUtin.ToLower()))
                    {
                        return ApplicationConstants.FailureMessage("This payment belong to a payer other than the owner of assessment.");
                    }


                    // The date check is skipped only when an ICMA record exists and is flagged as
                    // date-extended.
                    if (PaymentDetailIcma.Result?.IsDateExtended == false || PaymentDetailIcma.Result?.IsDateExtended == null)
                    {
                        if (PaymentDate != null && PaymentDate < AssessmentRef.Result.DateCreated)
                        {
                            return ApplicationConstants.FailureMessage("This payment was made before the assessment, contact the administrator.");
                        }
                    }


                    if (!string.Equals(AssessmentRef.Result.RevenueCode, RevenueCode))
                    {
                        return ApplicationConstants.FailureMessage("The Revenue of Payment cannot be different from Revenue of Assessment.");
                    }


                    if (AssessmentRef.Result.IsReversed == true)
                    {
                        return ApplicationConstants.FailureMessage("Assessment has been reversed, please use a valid assessment reference number");
                    }

                    // The platform code is compared ignoring case.
                    if (AssessmentRef.Result.Platformcode.ToLower() != "CMBS".ToLower())
                    {
                        return ApplicationConstants.FailureMessage("Normalisation not available for this kind of assessment yet. ");
                    }

                    // int.Parse throws if TaxYear is not numeric, and the catch block then
                    // rethrows. With yearChecker 2, a difference of 3 years fails and a difference
                    // of 2 passes.
                    if ((DateTime.Now.Year - int.Parse(AssessmentRef.Result.TaxYear)) > yearChecker)
                    {
                        return ApplicationConstants.FailureMessage("Sorry, This assessment is older than 2 years, please use a recent assessment. ");
                    }



                    return ApplicationConstants.SuccessMessage($"Validation passed", null);
                }

                return null;

            }
            catch (Exception e)
            {
                // The throw keeps the original stack trace for the caller.
                _logger.LogError(e.Message, "An error has occured on CreditNoteRepository, AddCreditNoteRequest");
                throw;
            }
        }

    }
}
