/*
 * AutoMapper profile that maps incoming credit-note request DTOs onto the CreditNoteRequest
 * entity, and stored Document entities onto response DTOs, by matching property names.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class CreditNoteProfile : Profile
    {
        public CreditNoteProfile()
        {
            CreateMap<CreditNoteRequestDTO, CreditNoteRequest>();
            CreateMap<Document, DocumentResponseDTO>();
        }
    }
}
