/*
 * Declares a MediatR query that identifies a user by id. Its result type is a Response wrapping a
 * list of UserRevenueResponseDto.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.Collections.Generic;

namespace RevenueCompanionSuite.Application.Features.Normalization.Queries
{
    public class GetUserRevenueQuery : IRequest<Response<List<UserRevenueResponseDto>>>
    {


        /// <summary>
        /// The user whose revenue is requested. Nothing here checks it for null or empty.
        /// </summary>
        public string UserId { get; set; }
    }
}
