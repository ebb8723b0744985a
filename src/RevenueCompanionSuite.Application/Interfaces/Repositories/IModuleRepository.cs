using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    /// <summary>
    /// GetAllInitiators and GetUsersMappedToInitiators give dynamic: ModuleRepository returns them
    /// as object, and the controller reads their StatusCode.
    /// </summary>
    public interface IModuleRepository
    {
        Task<Response<List<MappedUsersDTO>>> CheckMapStatus(string InitiatorUserId);
        Task<dynamic> GetAllInitiators();
        Task<object> GetAllMappedInitiators();
        Task<dynamic> GetUsersMappedToInitiators(string initiatorUserId);
        Task<Response<int>> MapUser(MapUserDTO request);
        Task<Response<int>> UnmapUser(MapUserDTO request);
        Task<Response<int>> UpdateModule(UpdateModuleApprovalDTO request);
    }
}
