namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes
{
    /// <summary>
    /// Parses an analog measurement row. Each line holds a fixed number of
    /// measurement values followed by date and time components, which are
    /// combined into a single timestamp.
    /// </summary>
    public class UI_ValueItem : BaseFileItem
    {
        #region PROPERTIES

        /// <summary>
        /// Number of analog measurement items on each line.
        /// </summary>
        public const int VALUE_ITEM_COUNT = 18;

        public DateTime Timestamp { get; private set; }

        public Dictionary<int, double> AnalogValues { get; } = new();

        #endregion PROPERTIES

        #region PUBLIC_METHODS

        public UI_ValueItem(string line)
        {
            Parse(line);
        }

        #endregion PUBLIC_METHODS

        #region PRIVATE_METHODS

        /// <summary>
        /// Parses a semicolon-separated row: the measurement values, the
        /// date part and the time part.
        /// </summary>
        private void Parse(string line)
        {
            // Columns 0 to 17 hold the values and columns 18 and 19 the date and time, so a line
            // needs at least 20 fields or indexing throws.
            string[] items = line.Split(';');

            // Keys run from 1 to VALUE_ITEM_COUNT, so item 1 is read from column 0.
            for (int i = 1; i <= VALUE_ITEM_COUNT; i++)
                AnalogValues.Add(i, GetRealValue(items[i - 1]));

            Timestamp = GetTimestamp(items[VALUE_ITEM_COUNT], items[VALUE_ITEM_COUNT + 1]);
        }

        #endregion PRIVATE_METHODS
    }
}
