/*
 * Fetches the revenue entries for a user by passing the query's UserId to
 * INormalizationRepository.GetUserRevenueAsync.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.Normalization.Queries
{
    public class GetUserRevenueQueryHandler : IRequestHandler<GetUserRevenueQuery, Response<List<UserRevenueResponseDto>>>
    {
        private readonly INormalizationRepository _normalizationRepository;

        public GetUserRevenueQueryHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        public async Task<Response<List<UserRevenueResponseDto>>> Handle(GetUserRevenueQuery request, CancellationToken cancellationToken)
        {
            // The repository's Response is returned as is, so success, failure and the message all
            // come from the repository.
            return await _normalizationRepository.GetUserRevenueAsync(request.UserId);
        }
    }
}
