/*
 * Links one initiating user to the supervisors mapped to them, each tagged with a value of the
 * Roles enum.
 */
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.ModuleApproval
{
    public class MapUserDTO
    {
        public string InitiatorUserId { get; set; }
        public List<SupervisorDetail> SupervisorsDetail { get; set; }
    }

    public class SupervisorDetail
    {
        /// <summary>
        /// The name is spelled SuperviorUserId, and binding by name needs that exact spelling.
        /// </summary>
        public string SuperviorUserId { get; set; }
        public Roles SupervisorType { get; set; }
    }
}
