using VelbeVik.Services.Utilities;

namespace VelbeVik.Services.EFinder
{
    /// <summary>
    /// One found part as the e-finder list shows it; Date is a short date in the current culture.
    /// ShopCommand is set by the view model to open CartURL.
    /// </summary>
    public class EFinderDto
    {
        public int Qty { get; set; }

        public string Title { get; set; }

        public string CartURL { get; set; }

        public string Distributor { get; set; }

        public string Date { get; set; }

        public DelegateCommand ShopCommand { get; set; }
    }
}
