using System.Linq;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository:IPaymentModRepository
    {
        /// <summary>
        /// Returns the module id for the modification module code.
        /// </summary>
        private int GetModuleId()
        {
            var moduleCode = _modulecode.Modification;
            // Inner join keeps only approval settings whose ModuleId exists in Module, and the
            // first match by Code wins if several share it. A module with no approval setting
            // gives no joined row, so its id is then read from Module itself. Only ModuleId is
            // read from the projected fields.
            return _context.ModuleApprovalConfig.Join(_context.Module,c=>c.ModuleId,m=>m.ModuleId,
                (c,m)=>new{m.Code,m.ModuleId,c.ModuleApprovalId,c.NoOfAuthorizersRequired,c.NoOfCheckersRequired,c.IsApprovalSequence})
                .FirstOrDefault(c=>c.Code==moduleCode)?.ModuleId ?? _context.Module.First(m=>m.Code==moduleCode).ModuleId;
        }
    }
}
