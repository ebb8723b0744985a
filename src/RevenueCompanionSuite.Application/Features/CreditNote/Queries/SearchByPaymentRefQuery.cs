/*
 * Looks up a payment by its reference for normalisation. The handler turns the repository's
 * RepositoryResponseDTO into a Response in one of three ways. A null result means nothing was
 * found. A succeeded result passes its Data and Message through as success. Any other result
 * becomes a failure that carries the repository's ResponseCode and Message.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    /// <summary>
    /// Looks a payment up in reconciliation, or failing that in ICMA's collection reports, with
    /// what is left of it to normalise.
    /// </summary>
    public class SearchByPaymentRefQuery : IRequest<Response<SearchFromReconciliationDTO>>
    {
        public string PaymentRefNo { get; set; }
    }

    public class SearchByPaymentRefQueryHandler : IRequestHandler<SearchByPaymentRefQuery, Response<SearchFromReconciliationDTO>>
    {
        private readonly INormalizationRepository _normalizationRepository;

        public SearchByPaymentRefQueryHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        public async Task<Response<SearchFromReconciliationDTO>> Handle(SearchByPaymentRefQuery request, CancellationToken cancellationToken)
        {
            var payment = await _normalizationRepository.SearchByPaymentRef(request.PaymentRefNo);
            // A null result is checked first, so the Succeeded test below never reads a null
            // object.
            if (payment is null)
                return ApplicationConstants.FailureMessage<SearchFromReconciliationDTO>(null, "No record found");
            if (payment.Succeeded)
                return ApplicationConstants.SuccessMessage(payment.Data, payment.Message);
            // Unlike the null case, this failure keeps the repository's own ResponseCode and
            // message instead of "No record found".
            return ApplicationConstants.FailureMessage<SearchFromReconciliationDTO>(payment.ResponseCode, payment.Message);
        }
    }
}
