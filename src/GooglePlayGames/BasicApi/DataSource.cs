namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The various types of data sources.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Reads from the cache if the data is available. Otherwise fetches from the
        /// network.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Always fetch data from the network.
        /// </summary>
        ReadNetworkOnly,
    }
}
