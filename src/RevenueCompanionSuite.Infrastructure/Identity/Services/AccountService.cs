/*
 * Looks up a user by Identity id and returns just the first and last name, wrapped in the
 * application's Response type.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Account;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Identity.Services
{
    public class AccountService : IAccountService
    {
        private readonly IdentityContext _identityContext;

        public AccountService(IdentityContext identityContext)
        {
            _identityContext = identityContext;
        }

        public Response<UserDto> GetUserById(string userId)
        {
            // Synchronous query that takes the first user whose Id matches, or null.
            var user = _identityContext.Users.FirstOrDefault(u => u.Id == userId);
            // An unknown id returns the not-found response with null data instead of throwing.
            if (user == null)
                return ApplicationConstants.NotFoundMessage<UserDto>(null, "User not found");
            return ApplicationConstants.SuccessMessage(new UserDto { FirstName = user.FirstName, LastName = user.LastName });
        }
    }
}
