/*
 * Claim keys that AuthToken casts to int to index its Claims dictionary; IsInternalUser is an
 * alias sharing key 2.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum AuthClaim
    {
        Email = 0x1,
        IsDravevioEmployee = 0x2,
        IsInternalUser = IsDravevioEmployee
    }
}
