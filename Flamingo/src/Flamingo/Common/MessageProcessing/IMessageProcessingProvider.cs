/*
 * Declares sending a text message to a phone number, either plain or encrypted.
 */
namespace Flamingo.Common.MessageProcessing
{
    public interface IMessageProcessingProvider
    {
        void SendMessage(string phone, string text);

        void SendMessageEncrypted(string phone, string text);
    }
}
