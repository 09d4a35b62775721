// Stand-in for the messaging runtime of the larger system, which is not available here:
// in-process delivery to the handler registered for each host name in a provider's Hosts.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
namespace VALRELIO.Runtime.Messaging.Core
{
    public class Message
    {
        public String MessageType { get; set; }
        public Object Body { get; set; }
    }

    public class ReplyMessage : Message
    {
    }

    public interface IMessageClient
    {
        void Send(Message msg);
        void SendAsync(Message msg);
        void SendAsync(Message msg, string hostName, Action<ReplyMessage> action);
        void Broadcast(Message msg, String[] hostNames);
    }
}
namespace VALRELIO.Runtime.Messaging.Core.Kernel
{
    public class MessagingProvider
    {
        /// <summary>
        /// The receiving programs: each host name's handler returns its reply.
        /// </summary>
        public ConcurrentDictionary<string, Func<Message, ReplyMessage>> Hosts { get; } = new ConcurrentDictionary<string, Func<Message, ReplyMessage>>();

        public IMessageClient CreateClient()
        {
            return new MessageClient(this);
        }
    }

    public static class MessagingProviderManager
    {
        private static readonly ConcurrentDictionary<string, MessagingProvider> providers = new ConcurrentDictionary<string, MessagingProvider>();

        public static MessagingProvider GetProvider(string name)
        {
            return providers.GetOrAdd(name, _ => new MessagingProvider());
        }
    }

    internal class MessageClient : IMessageClient
    {
        private readonly MessagingProvider provider;

        public MessageClient(MessagingProvider provider)
        {
            this.provider = provider;
        }

        private ReplyMessage Deliver(Message msg, string hostName)
        {
            if (!provider.Hosts.TryGetValue(hostName, out var handler))
                throw new InvalidOperationException("No host named " + hostName);
            return handler(msg);
        }

        public void Send(Message msg)
        {
            Deliver(msg, Dns.GetHostName());
        }

        public void SendAsync(Message msg)
        {
            Task.Run(() => Send(msg));
        }

        public void SendAsync(Message msg, string hostName, Action<ReplyMessage> action)
        {
            Task.Run(() => action(Deliver(msg, hostName)));
        }

        public void Broadcast(Message msg, String[] hostNames)
        {
            foreach (var hostName in hostNames)
                Deliver(msg, hostName);
        }
    }
}
