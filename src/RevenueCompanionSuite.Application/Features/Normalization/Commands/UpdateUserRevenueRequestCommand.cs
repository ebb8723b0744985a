/*
 * Replaces the revenue code tied to a user. The command shares the fields of UpdateUserRevenueDto,
 * and the handler passes UserId and RevenueCode to
 * INormalizationRepository.UpdateUserRevenueAsync.
 */
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.Normalization.Commands
{
    /// <summary>
    /// The command is UpdateUserRevenueDto plus the MediatR request marker, so it carries all of
    /// that DTO's fields.
    /// </summary>
    public class UpdateUserRevenueRequestCommand : UpdateUserRevenueDto, IRequest<Response<string>>
    {
    }

    internal class UpdateUserRevenueRequestCommandHandler : IRequestHandler<UpdateUserRevenueRequestCommand, Response<string>>
    {
        private readonly INormalizationRepository _normalizationRepository;
        public UpdateUserRevenueRequestCommandHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        public async Task<Response<string>> Handle(UpdateUserRevenueRequestCommand request, CancellationToken cancellationToken)
        {
            // A fresh UpdateUserRevenueDto is built from UserId and RevenueCode alone, so only
            // those two fields reach the repository. Its Response<string> is returned unchanged.
            return await _normalizationRepository.UpdateUserRevenueAsync(new UpdateUserRevenueDto { UserId = request.UserId, RevenueCode = request.RevenueCode });
        }
    }
}
