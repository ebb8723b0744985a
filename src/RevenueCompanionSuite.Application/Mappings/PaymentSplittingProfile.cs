/*
 * Maps the payment splitting flow. An add-split command becomes a request DTO, and that DTO
 * becomes a TempSplitReceipt. A temp receipt can be copied into a SplitReceipt, and either receipt
 * kind maps to one response DTO.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Features.PaymentSplitting.Command;
using RevenueCompanionSuite.Domain.Entities.PaymentSplitting;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class PaymentSplittingProfile : Profile
    {
        public PaymentSplittingProfile()
        {
            CreateMap<AddPaymentSplitCommand, ReceiptSplittedRequestDTO>();
            CreateMap<ReceiptSplittedRequestDTO, TempSplitReceipt>();
            CreateMap<TempSplitReceipt, SplitReceipt>();
            CreateMap<TempSplitReceipt, ReceiptSplittedResponseDTO>();
            CreateMap<SplitReceipt, ReceiptSplittedResponseDTO>();
        }
    }
}
