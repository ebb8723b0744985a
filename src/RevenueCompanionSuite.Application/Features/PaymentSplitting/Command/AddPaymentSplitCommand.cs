/*
 * Records a payment split. The command carries the parent payment's details together with a list
 * of child payments. The handler maps the command with AutoMapper into a ReceiptSplittedRequestDTO
 * and passes it to the payment splitting repository. The repository's Response<bool> is returned
 * unchanged, so success, failure and any message are decided there. The handler performs no
 * validation of its own. The AutoMapper configuration for this command-to-DTO pair decides which
 * of these fields reach the repository.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Features.PaymentSplitting.Command
{
    public class AddPaymentSplitCommand: IRequest<Response<bool>>
    {
        public string PaymentRefNo { get; set; }
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        /// <summary>
        /// Decimal keeps the amount in exact base-10 precision rather than binary floating point.
        /// </summary>
        public decimal AmountPaid { get; set; }
        public string PayerAddress { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null instead of defaulting to DateTime.MinValue.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public string Address { get; set; }
        public string ReceiptNo { get; set; }
        /// <summary>
        /// AutoMapper matches members by name, so this exact property name decides which DTO member
        /// it fills, unless the mapping configuration overrides it.
        /// </summary>
        public string AgencyCOde { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string Branchname { get; set; }
        public string Bankname { get; set; }
        public string MerchantCode { get; set; }
        public string PaymentPeriod { get; set; }
        /// <summary>
        /// The parts the parent payment is split into. A null or empty list is passed to the mapper
        /// as is, because this handler does not inspect it.
        /// </summary>
        public List<ChildPayment> ChildPayments { get; set; }
    }

    public class AddPaymentSplitCommandHandler : IRequestHandler<AddPaymentSplitCommand, Response<bool>>
    {
        
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
      
            
        public AddPaymentSplitCommandHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
        }

        public async Task<Response<bool>> Handle(AddPaymentSplitCommand request, CancellationToken cancellationToken)
        {
           // If AutoMapper has no configuration for this command-to-DTO pair, it throws here,
           // before the repository is called.
           var model = _mapper.Map<ReceiptSplittedRequestDTO>(request);
            // The repository's response is returned directly, with no extra wrapping or message.
            return await _repository.AddSplittedPayment(model);
        }
    }


}
