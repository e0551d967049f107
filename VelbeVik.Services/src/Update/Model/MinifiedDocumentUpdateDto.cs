namespace VelbeVik.Services.Update.Model
{
    /// <summary>
    /// The Data string holds JSON that must be deserialized in a second step.
    /// </summary>
    public class MinifiedDocumentUpdateDto
    {
        public int UId { get; set; } // Update Id
        public string Data { get; set; } // Json Data
        public int[] RemovedDocuments { get; set; } // Removed Documents since last update
    }
}
