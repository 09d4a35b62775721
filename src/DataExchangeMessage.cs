/*
 * Carries one data-exchange payload between platforms. When the message is built, it stamps the
 * sender's code, name and key from the current platform. The caller sets the receiver key,
 * operation type and content before a sender wraps the message as an envelope body.
 */
using System;
using VALRELIO.Services.TrustManagement.Services;
namespace VALRELIO.Services.DataExchange
{
    /// <summary>
    /// 数据交换消息体
    /// </summary>
    [Serializable]
    public class DataExchangeMessage
    {
        private string platformCode = null;
        private string platformName = null;
        private long PlatformkeyID;  
        public DataExchangeMessage()
        {
            // With no current platform, the code and name stay null and the sender key stays 0
            // until FromPlatformkeyID is assigned.
            if (PlatformFactory.Current != null)
            {
                this.platformCode = PlatformFactory.Current.PlatformCode;
                this.platformName = PlatformFactory.Current.PlatformName;
                this.PlatformkeyID = PlatformFactory.Current.PlatformkeyID;
            }
        }
        /// <summary>
        /// 发送方平台编码
        /// </summary>
        public String FromPlatformCode { get { return platformCode; } }
        /// <summary>
        /// 发送方平台主键
        /// </summary>
        public long FromPlatformkeyID
        {
            get { return PlatformkeyID; }
            set { this.PlatformkeyID = value; }
        }
        /// <summary>
        /// 接收方平台主键
        /// </summary>
        public long ToPlatformkeyID { get; set; }
        /// <summary>
        /// 数据交换内容
        /// </summary>
        public Object DataExchangeContent { get; set; }
        /// <summary>
        /// 发送方平台名称
        /// </summary>
        public String FromPlatformName { get { return platformName; } }
        /// <summary>
        /// 操作类型
        /// </summary>
        public String OpType { get; set; }
    }
}
