using System.IO;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.Dependency;
using GartaRix.CommonManager.MqttClient;
using GartaRix.EntityFramework;
using GartaRix.Hubs;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GartaRix.Web
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var connectionString = builder.Configuration.GetConnectionString("Default") ?? "Data Source=GartaRix.db";
            SchemaInstaller.Install(connectionString);
            builder.Services.AddControllers().AddNewtonsoftJson();
            builder.Services.AddSignalR();
            builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
            GartaRixWebModule.ConnectionString = connectionString;
            builder.Services.AddAbpWithoutCreatingServiceProvider<GartaRixWebModule>();
            builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
            var app = builder.Build();
            GlobalHost.SetServiceProvider(app.Services);
            app.UseAbp(o => o.UseAbpRequestLocalization = false);
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.MapHub<IwbHub>("/signalr");
            app.Services.GetRequiredService<GartaRixMsgClientManager>();
            app.Run();
        }
    }
}
