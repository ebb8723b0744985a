/*
 * Records a new normalization request. The handler copies the command's payment, assessment and
 * amount fields into a CreateNormalizationRequestDTO, stamps the request time and passes it to
 * INormalizationRepository.AddNormalizationRequest. The repository's boolean result alone decides
 * between a success and a failure Response<string>.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Commands
{
    /// <summary>
    /// The fields are carried as the caller sends them. The handler does not validate the
    /// references or the amounts.
    /// </summary>
    public class AddNormalizationRequestCommand : IRequest<Response<string>>
    {
	public int MenuSetupId { get; set; }
	public string PaymentReferenceNumber { get; set; }
	public string AssessmentReferenceNumber { get; set; }
	public double ActualAmount { get; set; }
	public double AmountUsed { get; set; }
	public double Balance { get; set; }
	public string MerchantCode { get; set; }
	public string TransType { get; set; }
    }

    public class AddCreditNoteRequestCommandHandler : IRequestHandler<AddNormalizationRequestCommand, Response<string>>
    {
        private readonly INormalizationRepository _creditNote;

        public AddCreditNoteRequestCommandHandler(INormalizationRepository creditNote)
        {
            _creditNote = creditNote;
        }

        public async Task<Response<string>> Handle(AddNormalizationRequestCommand request, CancellationToken cancellationToken)
        {
            // The DTO is built inline, and ActualAmount, AmountUsed and Balance pass through
            // unchanged. Any relation among them, such as 1000 used 400 leaving 600, is not
            // checked in this handler.
            if (await _creditNote.AddNormalizationRequest(new CreateNormalizationRequestDTO
            {
             ActualAmount =   request.ActualAmount,
             AmountUsed = request.AmountUsed,
             MenuSetupId = request.MenuSetupId,
              Balance = request.Balance,
              DateRequested = DateTime.Now,
              MerchantCode = request.MerchantCode,
              PaymentReferenceNumber = request.PaymentReferenceNumber, 
              AssessmentReferenceNumber = request.AssessmentReferenceNumber,
              TransType = request.TransType
            }))
                return ApplicationConstants.SuccessMessage("Added succesfully");
            // A false result from the repository yields the fixed text "Failed", with no detail on
            // the cause.
            return ApplicationConstants.FailureMessage("Failed");
        }
    }


}
