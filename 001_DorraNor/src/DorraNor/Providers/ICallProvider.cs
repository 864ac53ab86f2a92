namespace DorraNor.Providers
{
    /// <summary>
    /// Starts a phone call; the platform head implements it.
    /// </summary>
    public interface ICallProvider
    {
        void MakeCall(string phoneNumber);
    }
}
