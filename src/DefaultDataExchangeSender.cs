/*
 * Wraps data-exchange messages in messaging envelopes and passes them to one shared client from
 * the "DataExchange" provider. Each send method sets the envelope type: "Org" for ordinary
 * delivery, "OrgContent" to ask the receiver for the sender's content, and "Broadcast" to send to
 * several hosts. The reply overload without a host name first resolves the trust center host from
 * the current platform's settings.
 */
using System;
using System.Net;
using VALRELIO.Services.TrustManagement.Services;
using VALRELIO.Services.TrustManagement.Biz;
using VALRELIO.Runtime.Messaging.Core.Kernel;
using VALRELIO.Runtime.Messaging.Core;
namespace VALRELIO.Services.DataExchange
{
    /// <summary>
    /// 数据交换发送端
    /// </summary>
    internal class DefaultDataExchangeSender : IDataExchangeSender
    {
        /// <summary>
        /// The static constructor creates this once, and every instance shares it. If creating it
        /// throws, the type fails to initialize and each later use throws
        /// TypeInitializationException.
        /// </summary>
        private static readonly IMessageClient client;
        static DefaultDataExchangeSender()
        {
            var provider = MessagingProviderManager.GetProvider("DataExchange");
            client = provider.CreateClient();
        }

        public void SendMessage(DataExchangeMessage msMsg)
        {
            var msg = new Message()
            {
                MessageType = "Org",
                Body=msMsg
            };
            client.Send(msg);
        }

        public void SendMessageAsync(DataExchangeMessage msMsg)
        {
            var msg = new Message()
            {
                MessageType = "Org",
                Body = msMsg
            };
            client.SendAsync(msg);
        }

        public void Broadcast(Message msg,String[] hostNames)
        {
            // This overwrites the caller's message type, so the same Message object is left
            // changed after the call.
            msg.MessageType = "Broadcast";
            client.Broadcast(msg, hostNames);
        }

        public void SendMessageAsync(DataExchangeMessage msMsg, Action<ReplyMessage> action)
        {
            var msg = new Message()
            {
                MessageType = "Org",
                Body = msMsg
            };
            // This is empty when no current platform is registered, which makes this overload
            // throw before anything is sent.
            var hostName = this.HostName;
            if (String.IsNullOrEmpty(hostName))
                throw new Exception("请设置互信中心");
            client.SendAsync(msg, hostName, action);
        }
        /// <summary>
        /// 发送数据交换实体。
        /// </summary>
        /// <param name="msMsg">DataExchangeMessage.</param>
        /// <param name="hostName">String.</param>
        /// <param name="action">Action&lt;ReplyMessage&gt;.</param>
        /// <remarks>
        /// 发送类型为 OrgContent，
        /// 用于接受方获取发送方的数据对象内容
        /// </remarks>
        public void GetDataExchangeContent(DataExchangeMessage msMsg, string hostName, Action<ReplyMessage> action)
        {
            var msg = new Message()
            {
                MessageType = "OrgContent",
                Body = msMsg
            };
            client.SendAsync(msg, hostName, action);
        }
        /// <summary>
        /// 互信中心名称
        /// </summary>
        private string HostName
        {
            get
            {
                var rValue = string.Empty;
                if (PlatformFactory.Current != null)
                {
                    if (PlatformFactory.Current.IsTrustCenter)
                    {
                        // A platform that is itself the trust center sends to its own machine
                        // name.
                        rValue = Dns.GetHostName();
                    }
                    else
                    {
                        // The Uri constructor throws if TrustCenterWebSite is null or not a valid
                        // absolute URI. Only the host part is kept, and the scheme, port and path
                        // are dropped.
                        var trustURI = new Uri(PlatformFactory.Current.TrustCenterWebSite);
                        rValue = trustURI.Host;
                    }
                }
                return rValue;
            }
        }

        public void SendMessageAsync(DataExchangeMessage msMsg, string hostName, Action<ReplyMessage> action)
        {
            var msg = new Message()
            {
                MessageType = "Org",
                Body = msMsg
            };
            client.SendAsync(msg, hostName, action);
        }
    }
}
