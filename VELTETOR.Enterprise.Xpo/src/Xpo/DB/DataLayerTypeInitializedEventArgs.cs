namespace VELTETOR.Enterprise.Xpo.DB
{
    /// <summary>
    /// Represents the event arguments for the DataLayerTypeInitialized event, 
    /// containing information about the initialized data layer type.
    /// </summary>
    public class DataLayerTypeInitializedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the type of the data layer being initialized. 
        /// Represents the data layer configuration or class used for initialization.
        /// </summary>
        public string DataLayerType { get; set; }
    }
}
