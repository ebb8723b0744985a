using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

#nullable disable

namespace RevenueCompanionSuite.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20220512104453_ModifiedSplitPayment1")]
    public partial class ModifiedSplitPayment1 : Migration
    {
    }
}
