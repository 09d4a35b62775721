/*
 * Sets a current platform and registers a handler on the "DataExchange" provider for four host
 * names; each handler prints the message, counts it and replies. It then drives one sender through
 * each of its sending calls in turn. Calls that take a reply pass print, which signals replied,
 * and each one is followed by a wait so that replies print in order. The last call runs with no
 * platform set and prints the refusal.
 */
using System;
using System.Net;
using System.Threading;
using VALRELIO.Runtime.Messaging.Core;
using VALRELIO.Runtime.Messaging.Core.Kernel;
using VALRELIO.Services.DataExchange;
using VALRELIO.Services.TrustManagement.Biz;
using VALRELIO.Services.TrustManagement.Services;
namespace VALRELIO.Services.DataExchange.Example
{
    /// <summary>
    /// 数据交换示例：每个接收主机打印收到的消息并回复
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne and then clears, so each wait uses up exactly
        /// one reply.
        /// </summary>
        private static readonly AutoResetEvent replied = new AutoResetEvent(false);
        /// <summary>
        /// Handlers may run on thread-pool threads, so the count is changed only through
        /// Interlocked.
        /// </summary>
        private static int deliveries;

        private static void Main()
        {
            PlatformFactory.Current = new Platform { PlatformCode = "P001", PlatformName = "Platform 1", PlatformkeyID = 1, TrustCenterWebSite = "http://trust.center/" };
            foreach (var host in new[] { Dns.GetHostName(), "trust.center", "host1", "host2" })
                MessagingProviderManager.GetProvider("DataExchange").Hosts[host] = m =>
                {
                    var body = m.Body as DataExchangeMessage;
                    Console.WriteLine("{0} received {1} {2} from {3}", host, m.MessageType, body?.OpType, body?.FromPlatformCode);
                    Interlocked.Increment(ref deliveries);
                    return new ReplyMessage { MessageType = "Reply", Body = host + " got " + m.MessageType };
                };
            var sender = DataExchangeSenderFactory.CreateSender();
            var msg = new DataExchangeMessage { OpType = "Add", DataExchangeContent = "data" };
            Action<ReplyMessage> print = r => { Console.WriteLine("reply: {0}", r.Body); replied.Set(); };
            sender.SendMessage(msg);
            sender.SendMessageAsync(msg);
            // SendMessage has already delivered once by this point, so this waits for the
            // fire-and-forget delivery to bring the count to 2.
            SpinWait.SpinUntil(() => deliveries == 2);
            sender.SendMessageAsync(msg, print);
            replied.WaitOne();
            sender.SendMessageAsync(msg, "host1", print);
            replied.WaitOne();
            sender.Broadcast(new Message { Body = msg }, new[] { "host1", "host2" });
            sender.GetDataExchangeContent(msg, "host2", print);
            replied.WaitOne();
            // With no platform, the next reply-taking call throws before it delivers anything, so
            // print never runs and no wait follows.
            PlatformFactory.Current = null;
            try
            {
                sender.SendMessageAsync(msg, print);
            }
            catch (Exception e)
            {
                Console.WriteLine("refused: {0}", e.Message);
            }
        }
    }
}
