/*
 * Base for the business page strategies. It resolves the offline image service once, in the
 * constructor, so subclasses can look up image paths. It also offers two helpers that join the
 * non-empty labels into one string, either as a bullet list or as blank-line-separated paragraphs.
 */
using System.Text;
using VelbeVik.Services.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    public abstract class BusinessDataPreparationStrategyBase
    {
        protected readonly IOfflineImagesService OfflineImageService;

        protected BusinessDataPreparationStrategyBase()
        {
            OfflineImageService = Resolver.Resolve<IOfflineImagesService>();
        }

        protected string CreateDotListing(params string[] labels)
        {
            var builder = new StringBuilder();
            foreach (var label in labels)
            {
                // Null and empty labels are skipped, so a call with only empty labels, or with
                // none, returns an empty string.
                if (!string.IsNullOrEmpty(label))
                {
                    // In right-to-left layouts the bullet follows the label. For example, labels
                    // "A" and "B" give "• A\n• B\n" left-to-right and "A •\nB •\n" right-to-left.
                    builder.Append(AppConstants.IsRightToLeft ? $"{label} •\n" : $"• {label}\n");
                }
            }
            return builder.ToString();

        }

        protected string CreateSeparatedText(params string[] labels)
        {
            var builder = new StringBuilder();
            foreach (var label in labels)
            {
                if (!string.IsNullOrEmpty(label))
                {
                    builder.Append($"{label}\n\n");
                }
            }
            return builder.ToString();
        }
    }
}
