// STAND-IN: the SignalR 2 server (Microsoft.AspNet.SignalR.Core) and the OWIN self-host
// (Owin, Microsoft.Owin.Hosting) cannot be restored from any registry here, and no served package
// speaks the SignalR 2 protocol. This is a plain stand-in with only the members the VPN service
// (DalriRen.Service) calls. It does not listen on the network: WebApp.Start checks the address and runs the
// startup, hubs are called in-process, and what the service sends to its clients is handed to the
// HubConnectionContext.MessageSent event instead of a connection.
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Owin;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub : IDisposable
    {
        public HubCallerContext Context { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public interface INameValueCollection
    {
        string this[string key] { get; }
    }

    public interface IRequest
    {
        INameValueCollection Headers { get; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public IRequest Request { get; }
        public string ConnectionId { get; }
        public INameValueCollection Headers => Request?.Headers;
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new HubConnectionManager();

        private class HubConnectionManager : IConnectionManager
        {
            public IHubContext GetHubContext<T>() where T : Hub
            {
                return new HubContext(typeof(T).Name);
            }
        }

        private class HubContext : IHubContext
        {
            public HubContext(string hubName)
            {
                Clients = new HubConnectionContext(hubName);
            }

            public IHubConnectionContext<dynamic> Clients { get; }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubConnectionContext<out T>
    {
        T All { get; }
    }

    /// <summary>
    /// Sending to all clients raises MessageSent with the hub, the client method and its arguments.
    /// </summary>
    public class HubConnectionContext : IHubConnectionContext<object>
    {
        public static event Action<string, string, object[]> MessageSent;

        public HubConnectionContext(string hubName)
        {
            All = new ClientProxy(hubName);
        }

        public dynamic All { get; }

        private class ClientProxy : DynamicObject
        {
            private readonly string hubName;

            public ClientProxy(string hubName)
            {
                this.hubName = hubName;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                MessageSent?.Invoke(hubName, binder.Name, args);
                result = null;
                return true;
            }
        }
    }
}

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            builder.Properties["signalr.path"] = "/signalr";
            return builder;
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start(string url, Action<IAppBuilder> startup)
        {
            var address = new Uri(url);
            var app = new AppBuilder();
            app.Properties["host.Addresses"] = address;
            startup(app);
            return app;
        }

        private class AppBuilder : IAppBuilder, IDisposable
        {
            public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

            public void Dispose()
            {
                Properties.Clear();
            }
        }
    }
}
