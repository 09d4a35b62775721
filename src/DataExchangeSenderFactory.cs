/*
 * Hands out the default sender, a new instance on each call.
 */
namespace VALRELIO.Services.DataExchange
{
    public class DataExchangeSenderFactory
    {
        public static IDataExchangeSender CreateSender()
        {
            return new DefaultDataExchangeSender();
        }
    }
}
