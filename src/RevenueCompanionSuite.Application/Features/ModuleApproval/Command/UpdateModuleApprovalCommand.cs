/*
 * Updates a module's approval settings: how many checkers and authorizers it needs, whether
 * approvals follow a sequence, and whether it is active. The handler maps the command to
 * UpdateModuleApprovalDTO and passes it to IModuleRepository.UpdateModule, returning that
 * Response<int> as is.
 */
using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using AutoMapper;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.ModuleApproval.Command
{
    public class UpdateModuleApprovalCommand : IRequest<Response<int>>
    {
	 public int NoOfCheckersRequired { get; set; }
	 public int NoOfAuthorizersRequired { get; set; }
	 public string ModuleCode { get; set; }
	 public string MerchantCode { get; set; }
	 public  bool IsActive { get; set; }
	 public bool IsApprovalSequence { get; set; }
	 public int ModuleId { get; set; }
	 /// <summary>
	 /// MappedUsers is nullable, so a caller may leave it unset; how null is treated is decided by
	 /// the mapping and the repository.
	 /// </summary>
	 public bool? MappedUsers { get; set; }


    }

    public class UpdateModuleApprovalCommandCommandHandler : IRequestHandler<UpdateModuleApprovalCommand, Response<int>>
    {
        private readonly IModuleRepository _imodulerepository;
        private readonly IMapper _mapper;

        public UpdateModuleApprovalCommandCommandHandler(IModuleRepository imodulerepository, IMapper mapper)
        {
            _imodulerepository = imodulerepository;
            _mapper = mapper;
        }

        public async Task<Response<int>> Handle(UpdateModuleApprovalCommand request, CancellationToken cancellationToken)
        {
            // AutoMapper must have a map from UpdateModuleApprovalCommand to
            // UpdateModuleApprovalDTO, or this call throws instead of returning a Response.
            var data = _mapper.Map<UpdateModuleApprovalDTO>(request);
            return await _imodulerepository.UpdateModule(data);
        }
    }
}
