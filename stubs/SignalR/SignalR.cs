// Stand-in for Microsoft.AspNet.SignalR (classic 2.x) and its .Hubs namespace, on ASP.NET Core SignalR.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Extensions.DependencyInjection;
using CoreSignalR = Microsoft.AspNetCore.SignalR;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// A classic hub: an ASP.NET Core hub (map it with MapHub) whose Clients and Groups speak the classic API.
    /// </summary>
    public abstract class Hub : CoreSignalR.Hub
    {
        public new HubConnectionContext Clients
        {
            get { return new HubConnectionContext(base.Clients); }
        }

        public new GroupManager Groups
        {
            get { return new GroupManager(base.Groups); }
        }
    }

    /// <summary>
    /// Only Add is offered here; classic SignalR's group manager also has Remove.
    /// </summary>
    public class GroupManager
    {
        private readonly CoreSignalR.IGroupManager _groups;

        public GroupManager(CoreSignalR.IGroupManager groups)
        {
            _groups = groups;
        }

        public Task Add(string connectionId, string groupName)
        {
            return _groups.AddToGroupAsync(connectionId, groupName);
        }
    }

    public interface IHubContext
    {
        HubConnectionContext Clients { get; }
    }

    public class ConnectionManager
    {
        public IHubContext GetHubContext<THub>() where THub : CoreSignalR.Hub
        {
            return new HubContext<THub>();
        }
    }

    /// <summary>
    /// The host must call SetServiceProvider(app.ApplicationServices) at start; hub contexts are resolved from it on first use.
    /// </summary>
    public static class GlobalHost
    {
        private static IServiceProvider _serviceProvider;

        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();

        public static void SetServiceProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        internal static T Resolve<T>()
        {
            if (_serviceProvider == null)
            {
                throw new InvalidOperationException("GlobalHost.SetServiceProvider was not called at start-up.");
            }
            return _serviceProvider.GetRequiredService<T>();
        }
    }

    internal class HubContext<THub> : IHubContext where THub : CoreSignalR.Hub
    {
        private CoreSignalR.IHubContext<THub> _context;

        public HubConnectionContext Clients
        {
            get
            {
                _context = _context ?? GlobalHost.Resolve<CoreSignalR.IHubContext<THub>>();
                return new HubConnectionContext(_context.Clients);
            }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    /// <summary>
    /// Offers only Group and Groups; classic SignalR's HubConnectionContext also has All, Caller,
    /// Client, Others and more, and its Groups also takes connection ids to exclude.
    /// </summary>
    public class HubConnectionContext
    {
        private readonly CoreSignalR.IHubClients<CoreSignalR.IClientProxy> _clients;

        public HubConnectionContext(CoreSignalR.IHubClients<CoreSignalR.IClientProxy> clients)
        {
            _clients = clients;
        }

        public dynamic Group(string groupName)
        {
            return new ClientProxy(_clients.Group(groupName));
        }

        public dynamic Groups(IList<string> groupNames)
        {
            return new ClientProxy(_clients.Groups(groupNames.ToList()));
        }
    }

    /// <summary>
    /// clients.someMethod(args) sends the client method "someMethod" (name as written) with args; returns the send Task.
    /// </summary>
    internal class ClientProxy : DynamicObject
    {
        private readonly CoreSignalR.IClientProxy _proxy;

        public ClientProxy(CoreSignalR.IClientProxy proxy)
        {
            _proxy = proxy;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = _proxy.SendCoreAsync(binder.Name, args);
            return true;
        }
    }
}
