/*
 * List element that carries a settable IsEven flag.
 */
namespace VelbeVik.Services.Base
{
    public interface IEvenOddListElement : IListElement
    {
        bool IsEven { get; set; }
    }
}
