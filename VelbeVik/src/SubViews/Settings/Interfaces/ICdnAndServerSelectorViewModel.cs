/*
 * Holds settable CDN and server selections, each with its own settable list of picker choices, and
 * offers an asynchronous call to apply a change to either one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Settings.Interfaces
{
    public interface ICdnAndServerSelectorViewModel
    {
        string CdnSource { get; set; }
        string ServerSource { get; set; }
        IList<string> CdnSourcePickerSource { get; set; }
        IList<string> ServerSourcePickerSource { get; set; }
        Task ChangeCdnSource();
        Task ChangeServerSource();
    }
}
