/*
 * Defines a product listing parameter type that adds nothing of its own and takes all its members
 * from RequestParameter.
 */
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Filters;


namespace RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts
{
    public class GetAllProductsParameter : RequestParameter
    {
    }
}
