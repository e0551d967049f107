/*
 * Carries the title and subtitle that the form passes to saving.
 */
namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioDraftItem
    {
        public string Name { get; set; }

        public string Headline { get; set; }
    }
}
