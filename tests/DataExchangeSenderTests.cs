/*
 * Exercises the data-exchange sender against in-process hosts. xUnit makes a new instance for each
 * test, so the constructor resets the static PlatformFactory.Current and re-registers a handler on
 * the shared "DataExchange" provider for this machine, "trust.test", "a" and "b". Each handler
 * queues what it receives in its own collection in received and replies with its host name. A test
 * sends, then takes from the queue of the host it expects and checks MessageType and Body; Reply
 * turns the callback-taking calls into a value it can wait for.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
using VALRELIO.Runtime.Messaging.Core;
using VALRELIO.Runtime.Messaging.Core.Kernel;
using VALRELIO.Services.DataExchange;
using VALRELIO.Services.TrustManagement.Biz;
using VALRELIO.Services.TrustManagement.Services;
using Xunit;

/// <summary>
/// One class, so that the tests, which share PlatformFactory.Current and the hosts, run one at a time.
/// </summary>
public class DataExchangeSenderTests
{
    /// <summary>
    /// Blocking queues let a test wait, with a timeout, for deliveries made on other threads.
    /// </summary>
    private readonly ConcurrentDictionary<string, BlockingCollection<Message>> received = new ConcurrentDictionary<string, BlockingCollection<Message>>();
    private readonly IDataExchangeSender sender = DataExchangeSenderFactory.CreateSender();
    private readonly DataExchangeMessage msg;

    public DataExchangeSenderTests()
    {
        // This is static and an earlier test may have set it; the first assertion of
        // MessageIsStampedWithTheCurrentPlatform relies on msg being built with no platform.
        PlatformFactory.Current = null;
        msg = new DataExchangeMessage { OpType = "op" };
        foreach (var host in new[] { Dns.GetHostName(), "trust.test", "a", "b" })
        {
            received[host] = new BlockingCollection<Message>();
            // The indexer replaces the previous instance's handlers, whose lambdas capture that
            // instance's received; without it, deliveries would land in stale queues.
            MessagingProviderManager.GetProvider("DataExchange").Hosts[host] = m =>
            {
                received[host].Add(m);
                return new ReplyMessage { MessageType = "Reply", Body = host };
            };
        }
    }

    private Message Received(string host)
    {
        // Waits up to 5000 ms, which covers asynchronous delivery, and fails with the host name if
        // nothing arrived.
        Assert.True(received[host].TryTake(out var m, 5000), "nothing reached " + host);
        return m;
    }

    /// <summary>
    /// The send action gets SetResult as its callback. Since each handler's reply body is its host
    /// name, the returned value names the host that answered.
    /// </summary>
    private static object Reply(Action<Action<ReplyMessage>> send)
    {
        var reply = new TaskCompletionSource<ReplyMessage>();
        send(reply.SetResult);
        Assert.True(reply.Task.Wait(5000), "no reply");
        return reply.Task.Result.Body;
    }

    [Fact]
    public void MessageIsStampedWithTheCurrentPlatform()
    {
        // Stamping happens when the message is built: msg was made with no platform, so it gives
        // (null, null, 0). stamped, made after P1 is set, gives P1/One/7 and keeps its
        // ToPlatformkeyID of 9.
        Assert.Equal((null, null, 0L), (msg.FromPlatformCode, msg.FromPlatformName, msg.FromPlatformkeyID));
        PlatformFactory.Current = new Platform { PlatformCode = "P1", PlatformName = "One", PlatformkeyID = 7 };
        var stamped = new DataExchangeMessage { ToPlatformkeyID = 9 };
        Assert.Equal(("P1", "One", 7L, 9L), (stamped.FromPlatformCode, stamped.FromPlatformName, stamped.FromPlatformkeyID, stamped.ToPlatformkeyID));
        stamped.FromPlatformkeyID = 8;
        Assert.Equal(8, stamped.FromPlatformkeyID);
    }

    [Fact]
    public void EachCallCreatesANewSender()
    {
        Assert.NotSame(sender, DataExchangeSenderFactory.CreateSender());
    }

    [Fact]
    public void SendMessageDeliversOrgAtOnceToThisHost()
    {
        sender.SendMessage(msg);
        // No timeout here: the delivery must already be done when SendMessage returns.
        Assert.True(received[Dns.GetHostName()].TryTake(out var m));
        Assert.Equal(("Org", (object)msg), (m.MessageType, m.Body));
    }

    [Fact]
    public void SendMessageAsyncDeliversOrgToThisHost()
    {
        sender.SendMessageAsync(msg);
        var m = Received(Dns.GetHostName());
        Assert.Equal(("Org", (object)msg), (m.MessageType, m.Body));
    }

    [Fact]
    public void ReplySendGoesToTheTrustCenter()
    {
        PlatformFactory.Current = new Platform { IsTrustCenter = true };
        // When the current platform is the trust center, the reply comes from this machine's host.
        Assert.Equal(Dns.GetHostName(), Reply(a => sender.SendMessageAsync(msg, a)));
        Assert.Equal("Org", Received(Dns.GetHostName()).MessageType);
        PlatformFactory.Current = new Platform { TrustCenterWebSite = "http://trust.test:8080/center" };
        Assert.Equal("trust.test", Reply(a => sender.SendMessageAsync(msg, a)));
        Assert.Same(msg, Received("trust.test").Body);
    }

    [Fact]
    public void ReplySendWithoutCurrentPlatformIsRefused()
    {
        // The call itself must throw, and Assert.Throws requires exactly Exception, not a
        // subclass.
        var e = Assert.Throws<Exception>(() => sender.SendMessageAsync(msg, _ => { }));
        Assert.Equal("请设置互信中心", e.Message);
        // Gives any stray asynchronous delivery time to arrive before checking that every queue is
        // still empty.
        System.Threading.Thread.Sleep(200);
        Assert.All(received.Values, r => Assert.Empty(r));
    }

    [Fact]
    public void SendToNamedHostGetsItsReply()
    {
        Assert.Equal("a", Reply(a => sender.SendMessageAsync(msg, "a", a)));
        Assert.Equal("Org", Received("a").MessageType);
    }

    [Fact]
    public void BroadcastReachesEveryHostAsBroadcast()
    {
        var message = new Message { MessageType = "Org", Body = msg };
        sender.Broadcast(message, new[] { "a", "b" });
        // Broadcast changes the caller's message in place, from Org to Broadcast.
        Assert.Equal("Broadcast", message.MessageType);
        Assert.Equal("Broadcast", Received("a").MessageType);
        Assert.Same(msg, Received("b").Body);
    }

    [Fact]
    public void GetDataExchangeContentAsksTheHostForOrgContent()
    {
        Assert.Equal("b", Reply(a => sender.GetDataExchangeContent(msg, "b", a)));
        Assert.Equal("OrgContent", Received("b").MessageType);
    }
}
