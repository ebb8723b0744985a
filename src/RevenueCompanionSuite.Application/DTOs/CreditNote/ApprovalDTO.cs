/*
 * One approval decision on a credit note: a remark, a true or false decision flag, the note's id
 * and the sender's role.
 */
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    public class ApprovalDTO
    {
        public string Remark { get; set; }

        public bool IsApproved { get; set; }

        public string CreditNoteId { get; set; }

        public Roles SenderRoleId { get; set; }
    }
}
