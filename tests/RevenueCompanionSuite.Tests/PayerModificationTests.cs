/*
 * Sends ConfirmPayerQuery through the fixture's mediator and checks the payer details it returns.
 * The payer row is inserted with raw SQL straight into the vwPayerInfo relation of the
 * RegistrationContext, so the test covers the query's read of that relation. A second test sends a
 * UTIN that was never inserted and checks the not-found reply.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RevenueCompanionSuite.Application.Features.ReceiptModification.Queries;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class PayerModificationTests
    {
        private readonly ProgramFixture _program;

        public PayerModificationTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task ConfirmPayerQuery_gives_the_payers_details_from_the_registration_view()
        {
            using (var scope = _program.Services.CreateScope())
            {
                var registration = scope.ServiceProvider.GetRequiredService<RegistrationContext>();
                // ExecuteSqlInterpolatedAsync sends each interpolated value as a SQL parameter.
                // The double-quoted identifiers keep their mixed case, which PostgreSQL would
                // otherwise fold to lower case. The scope is disposed before the query is sent, so
                // the row is already stored.
                await registration.Database.ExecuteSqlInterpolatedAsync($@"insert into ""vwPayerInfo""
                    (""UTIN"", ""PayerName"", ""Email"", ""LgaId"", ""PayerType"", ""RevenueOfficeID"", ""RevenueOfficeName"", ""JTBTin"", ""DateCreated"")
                    values ({"PM-UTIN-1"}, {"Ada Obi Ventures"}, {"ada@obi.example"}, {7}, {"Corp"}, {12}, {"Ikeja"}, {"JTB-1"}, {new DateTime(2024, 3, 1)})");
            }

            // Sent as the given user in the Initiator role.
            var reply = await _program.Send(new ConfirmPayerQuery { utinNo = "PM-UTIN-1" }, "payer-confirm@example.org", "Initiator");

            Assert.True(reply.Succeeded);
            Assert.Equal("successful", reply.Message);
            // Name, revenue office id and name, JTB TIN and creation date must all come back as
            // inserted.
            Assert.Equal(("Ada Obi Ventures", 12, "Ikeja", "JTB-1", new DateTime(2024, 3, 1)),
                (reply.Data.PayerName, reply.Data.RevenueOfficeID, reply.Data.RevenueOfficeName, reply.Data.JTBTin, reply.Data.DateCreated.Value));
        }

        [Fact]
        public async Task ConfirmPayerQuery_for_an_unknown_utin_answers_not_found()
        {
            var reply = await _program.Send(new ConfirmPayerQuery { utinNo = "PM-NO-SUCH-UTIN" }, "payer-unknown@example.org", "Initiator");

            Assert.False(reply.Succeeded);
            // Not found is reported in the result as status 404 with this message, with Succeeded
            // false.
            Assert.Equal((404, "Record Not Found for searched UTIN"), (reply.StatusCode, reply.Message));
            Assert.Null(reply.Data);
        }
    }
}
