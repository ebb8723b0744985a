using RevenueCompanionSuite.Application.DTOs.Account;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IAccountService
    {
        /// <summary>
        /// The user with this id; Data is null when there is none.
        /// </summary>
        Response<UserDto> GetUserById(string userId);
    }
}
