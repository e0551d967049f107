/*
 * Server kinds: Prod, Stage and Test are 0 to 2 and Alpha is 3. Production is an alias of Prod,
 * and None an alias of NotSet (4).
 */
namespace DRAVEVIO.DRASALIN.Common.Enums
{
    public enum ServerTypeEnum
    {
        Prod,
        Stage,
        Test,
        Production = Prod,
        Alpha = 3,
        NotSet = 4,
        None = NotSet
    }
}
