using RevenueCompanionSuite.Application.Features.CreditNote.Queries;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class DenormalizationTests
    {
        private readonly ProgramFixture _program;

        public DenormalizationTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// What runs without SQL Server: a blank reference, and one none of the application
        /// database's payment tables holds, end before the server's database list is read.
        /// </summary>
        [Fact]
        public async Task SearchByPaymentReference_BlankOrUnknown_FailsBeforeTheSqlServerQueries()
        {
            var blank = await _program.Send(new SearchDenormalizationByPaymentRefQuery { PaymentRefNo = " " }, "denorm.search@example.org", "Initiator");
            Assert.False(blank.Succeeded);
            Assert.Null(blank.Data);
            Assert.Equal("Current payment is not in conformity", blank.Message);

            var unknown = await _program.Send(new SearchDenormalizationByPaymentRefQuery { PaymentRefNo = "PAY-DN-UNKNOWN" }, "denorm.search@example.org", "Initiator");
            Assert.False(unknown.Succeeded);
            Assert.Equal("No payment reference number found", unknown.Message);
        }
    }
}
