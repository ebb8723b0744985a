/*
 * Maps the product features: a create command becomes a Product entity, the list query becomes its
 * parameter object, and each Product becomes a list view model.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.Features.Products.Commands.CreateProduct;
using RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts;
using RevenueCompanionSuite.Domain.Entities;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class ProductProfile : Profile
    {
        public ProductProfile()
        {
            CreateMap<CreateProductCommand, Product>();
            CreateMap<GetAllProductsQuery, GetAllProductsParameter>();
            CreateMap<Product, GetAllProductsViewModel>();
        }
    }
}
