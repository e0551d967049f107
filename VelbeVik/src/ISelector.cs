/*
 * Generic contract exposing a read-only Result of type T.
 */
namespace VelbeVik
{
    public interface ISelector<T>
    {
        T Result { get; }
    }
}
