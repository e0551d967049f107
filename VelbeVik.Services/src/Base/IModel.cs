/*
 * Entity with a settable identifier of type TId.
 */
namespace VelbeVik.Services.Base
{
    public interface IModel<TId>
    {
        TId Id { get; set; }
    }
}
