/*
 * Approval settings for a module: how many checkers and authorizers it needs, whether approval
 * runs in sequence and whether users are mapped. It also holds audit and soft-delete fields.
 * UpdateModuleApprovalDTO carries the editable subset, without ModuleApprovalId, Guid or audit
 * fields.
 */
using System;

namespace RevenueCompanionSuite.Application.DTOs.ModuleApproval
{
    public class ModuleApprovalDTO
    {
        public int ModuleApprovalId { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public string ModuleCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsApprovalSequence { get; set; }
        public bool MappedUsers { get; set; }
        public int ModuleId { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public string DeletedBy { get; set; }        
        public Guid Guid { get; set; } 
        public string MerchantCode { get; set; }
        /// <summary>
        /// IsDeleted is nullable but starts as false, so a new instance reads as not deleted until
        /// it is set otherwise.
        /// </summary>
        public bool? IsDeleted { get; set; } = false;
    }

    public class UpdateModuleApprovalDTO
    {
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public string ModuleCode { get; set; }
        public string MerchantCode { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// MappedUsers is nullable here but a plain bool in ModuleApprovalDTO. Copying it across
        /// therefore needs a fallback, such as "?? false".
        /// </summary>
        public bool? MappedUsers { get; set; }
        public bool IsApprovalSequence { get; set; }
        public int ModuleId { get; set; }
    }
}
