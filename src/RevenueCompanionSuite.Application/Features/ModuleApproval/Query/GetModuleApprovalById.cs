/*
 * Finds the approval configuration for one module. The handler loads every ModuleApprovalConfig,
 * picks the first one whose ModuleId matches the query and maps it to ModuleApprovalDTO. A miss
 * gives a null response marked "Empty Record".
 */
using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Domain.Entities.Setting;
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Features.ModuleApproval.Query
{
    public class GetModuleApprovalByIdQuery : IRequest<Response<ModuleApprovalDTO>>
    {
	public string MerchantCode { get; set; } 
	  public int ModuleId { get; set; }
    }


    public class GetModuleApprovalByIdQueryHandler : IRequestHandler<GetModuleApprovalByIdQuery, Response<ModuleApprovalDTO>>
    {
	private readonly IGenericRepositoryAsync<ModuleApprovalConfig> _repo;
	private readonly IMapper _mapper;

	public GetModuleApprovalByIdQueryHandler(IGenericRepositoryAsync<ModuleApprovalConfig> repo, IMapper mapper)
	{
	    _repo = repo;
	    _mapper = mapper;
	}

	public async Task<Response<ModuleApprovalDTO>> Handle(GetModuleApprovalByIdQuery request, CancellationToken cancellationToken)
        {
	    // All rows are loaded and scanned in memory. The first match is mapped and the loop stops,
	    // so if several rows share a ModuleId, only the earliest in the returned order is used.
	    var data = await _repo.GetAllAsync();
	    ModuleApprovalDTO vm = new ModuleApprovalDTO();
	    bool found = false;
	    foreach (var config in data)
	    {
		if (config.ModuleId == request.ModuleId)
		{
		    vm = _mapper.Map<ModuleApprovalDTO>(config);
		    found = true;
		    break;
		}
	    }
	    // The found flag is needed because vm starts as an empty DTO, not null. Without it, a miss
	    // would look like a retrieved record.
	    if (found == false)
	    {
		return ApplicationConstants.NullResponse<ModuleApprovalDTO>(null, "Empty Record");
	    }
            return ApplicationConstants.SuccessMessage(vm, "Record Retrieved");
        }
	}

}
