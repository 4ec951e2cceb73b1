/*
 * Answer type with no members: any JSON object deserializes to it, leaving nothing to read.
 */
namespace Tango.API.Messaging.Data {
    public class RemoveMessagesResponse {
    }
}
