/*
 * Holds a current and a default BusinessStream. The current stream changes asynchronously, either
 * to a given value or back to the default, and BusinessStreamChanged notifies subscribers.
 * IsCurrentBusinessDefault reports whether the current stream matches the default one.
 */
namespace VelbeVik.Services.BusinessStream
{
    using System;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.Common.Enums;

    public interface IBusinessStreamService
    {
        BusinessStream CurrentBusinessStream { get; }
        BusinessStream DefaultBusinessStream { get; }
        Task ChangeBusinessStreamAsync(BusinessStream businessStream);
        Task SetDefaultBusinessStreamAsync();
        bool IsCurrentBusinessDefault { get; }
        event EventHandler BusinessStreamChanged;
    }
}
