/*
 * Defines the sending contract: plain and asynchronous sends, reply-callback sends to a resolved
 * or given host, broadcasts to several hosts, and a content request answered through a reply
 * callback.
 */
using System;
using VALRELIO.Runtime.Messaging.Core;
namespace VALRELIO.Services.DataExchange
{
    /// <summary>
    /// 发送端接口，交易平台，特定要求的平台提供。
    /// </summary>
    public interface IDataExchangeSender
    {
        void SendMessage(DataExchangeMessage msg);

        void SendMessageAsync(DataExchangeMessage msg);

        void SendMessageAsync(DataExchangeMessage msg, Action<ReplyMessage> action);

        void SendMessageAsync(DataExchangeMessage msg, string hostName, Action<ReplyMessage> action);

        void Broadcast(Message msg, String[] hostNames);

        void GetDataExchangeContent(DataExchangeMessage msg, string hostName, Action<ReplyMessage> action);

    }
}
