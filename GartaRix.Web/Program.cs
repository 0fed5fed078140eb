/*
 * Starts the web host. It finds the connection string, creates the database tables if missing, and
 * registers controllers, SignalR, cookie authentication and the ABP module. It then builds the
 * pipeline and starts the message client before serving requests.
 */
using System;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.Dependency;
using GartaRix.CommonManager.MqttClient;
using GartaRix.EntityFramework;
using GartaRix.Hubs;
using IwbZero.ToolCommon.LogHelpers;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GartaRix.Web
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // The host configuration's Default entry wins; the ConfigurationManager entry is read
            // only when that one is absent.
            var connectionString = builder.Configuration.GetConnectionString("Default") ?? System.Configuration.ConfigurationManager.ConnectionStrings["Default"].ConnectionString;
            // Runs before any DbContext exists, so EF6 finds tables that it never creates itself.
            SchemaInstaller.Install(connectionString);
            builder.Services.AddControllers().AddNewtonsoftJson();
            builder.Services.AddSignalR();
            builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
            // Must be set before the module's PreInitialize reads it.
            GartaRixWebModule.ConnectionString = connectionString;
            builder.Services.AddAbpWithoutCreatingServiceProvider<GartaRixWebModule>();
            builder.Services.Configure<MvcOptions>(o => o.Conventions.Add(new OverloadActionNameConvention()));
            builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
            var app = builder.Build();
            GlobalHost.SetServiceProvider(app.Services);
            app.UseAbp(o => o.UseAbpRequestLocalization = false);
            // Order matters: routing selects the endpoint, then authentication reads the cookie
            // and authorization checks it before controllers run.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.MapHub<IwbHub>("/signalr");
            try
            {
                // Resolving the manager creates it at startup; a failure is logged and the site
                // still starts.
                app.Services.GetRequiredService<GartaRixMsgClientManager>();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(typeof(Program), ex);
            }
            app.Run();
        }
    }
}
