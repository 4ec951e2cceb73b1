namespace Flamingo.Common.Services.Interests
{
    /// <summary>
    /// A sent interest as the server reports it.
    /// </summary>
    public class Interest
    {
        public Interest(Tango.API.Interests.Data.Interest interest)
        {
            Connected = interest.Connected;
            Expired = interest.Expired;
        }

        public bool Connected { get; private set; }

        public bool Expired { get; private set; }
    }
}
