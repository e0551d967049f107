using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// Class BusinessContentModel.
    /// </summary>
    public class BusinessContentModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessContentModel"/> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="subtitle">The subtitle.</param>
        /// <param name="connectImageId">The connect image identifier.</param>
        /// <param name="contentType">Type of the content. For this purpose we split content between Questions And Answers and eTools</param>
        public BusinessContentModel(string title, string subtitle, string connectImageId, ContentType contentType)
        {
            Title = title;
            Subtitle = subtitle;
            ConnectImageId = connectImageId;
            ContentType = contentType;
        }
 
        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets the subtitle.
        /// </summary>
        /// <value>The subtitle.</value>
        public string Subtitle { get; set; }

        /// <summary>
        /// Gets the connect image identifier.
        /// </summary>
        /// <value>The connect image identifier.</value>
        public string ConnectImageId { get; set; }

        /// <summary>
        /// Gets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        public ContentType ContentType { get; set; }
    }
}
