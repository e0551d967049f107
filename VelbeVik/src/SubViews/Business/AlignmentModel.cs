namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// Class AlignmentModel.
    /// </summary>
    public class AlignmentModel
    {
        /// <summary>
        /// Gets the row.
        /// </summary>
        /// <value>The row.</value>
        public int Row { get; }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public int Column { get; }

        /// <summary>
        /// Gets the column span.
        /// </summary>
        /// <value>The column span.</value>
        public int ColumnSpan { get; }

        /// <summary>
        /// Gets a value indicating whether [ignore columns height in row].
        /// </summary>
        /// <value><c>true</c> if [ignore columns height in row]; otherwise, <c>false</c>.</value>
        public bool IgnoreColumnsHeightInRow { get; }

        /// <summary>
        /// Gets a value indicating whether [hide on mobile device].(true - hide/false - show)
        /// </summary>
        public bool HideOnMobileDevices { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlignmentModel" /> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="columnSpan">The column span.</param>
        /// <param name="ignoreColumnsHeightInRow">if set to <c>true</c> [ignore columns height in row].</param>
        /// <param name="hideOnMobileDevices">if set to <c>true</c> [hide on mobile devices].</param>
        public AlignmentModel(int row, int column, int columnSpan, bool ignoreColumnsHeightInRow, bool hideOnMobileDevices)
        {
            Row = row;
            Column = column;
            ColumnSpan = columnSpan;
            IgnoreColumnsHeightInRow = ignoreColumnsHeightInRow;
            HideOnMobileDevices = hideOnMobileDevices;
        }
    }
}
