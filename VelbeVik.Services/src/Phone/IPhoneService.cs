namespace VelbeVik.Services.Phone
{
    /// <summary>
    /// Phone dialing; check CanDialNumber before calling DialNumber.
    /// </summary>
    public interface IPhoneService
    {
        void DialNumber(string number);

        bool CanDialNumber();
    }
}
