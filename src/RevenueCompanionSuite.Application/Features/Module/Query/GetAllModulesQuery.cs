/*
 * Lists application modules by loading every AppModule through the generic repository and mapping
 * the rows to ModuleDTO with AutoMapper.
 */
using RevenueCompanionSuite.Application.DTOs;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Domain.Entities.Setting;
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace RevenueCompanionSuite.Application.Features.Module.Query
{
 public  class GetAllModulesQuery :IRequest<List<ModuleDTO>>
    {
		public string MerchantCode { get; set; }
	}


	public class GetAllModulesQueryHandler : IRequestHandler<GetAllModulesQuery, List<ModuleDTO>>
	{
		private readonly IMapper _mapper;
		private readonly IGenericRepositoryAsync<AppModule> _repository;
		public GetAllModulesQueryHandler(IMapper mapper, IGenericRepositoryAsync<AppModule> repository)
		{
			_mapper = mapper;
			_repository = repository;
		}
		public async Task<List<ModuleDTO>> Handle(GetAllModulesQuery request, CancellationToken cancellationToken)
		{
			// All AppModule rows are requested, and the mapped list is returned without a Response
			// wrapper. An empty table therefore gives an empty list rather than an error.
			var data = await _repository.GetAllAsync();
			return _mapper.Map<List<ModuleDTO>>(data);
		}
	}
}
