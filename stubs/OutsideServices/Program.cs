// Stand-in for the outside services the program calls over HTTP (their URLs are the program's
// settings on 127.0.0.1), and for sign-in, which is not rebuilt: it issues the JWT the program
// validates, for a user of the Identity database. Each service answers from the data it holds
// or is sent, never with canned replies.
namespace OutsideServices
{
    public class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(builder.Configuration["OutsideServices:Url"]);
            SignIn.AddServices(builder.Services, builder.Configuration);
            var app = builder.Build();
            app.MapSignIn();
            app.MapHighNetWorth();
            app.MapProcessRequest();
            app.MapTCCModification();
            app.MapTaxAgents();
            app.MapPaymentModification();
            app.MapAgencyRevenue();
            return app;
        }
    }
}
