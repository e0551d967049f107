using System.Collections.Generic;

namespace VelbeVik.Services.Portfolio
{
    /// <summary>
    /// A FolderModel object
    /// </summary>
    public class FolderModel
    {
        /// <summary>
        /// Gets or sets folder content
        /// </summary>
        public IList<PortfolioContentBO> FolderContent { get; set; }

        /// <summary>
        /// Gets or sets folder
        /// </summary>
        public PortfolioContentBO Folder { get; set; }
    }
}
