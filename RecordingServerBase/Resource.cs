namespace RecordingServerBase
{
    /// <summary>
    /// Process-wide resources shared by the model classes.
    /// </summary>
    public static class Resource
    {
        private static XmlLogger _logger = new XmlLogger();

        public static XmlLogger Logger
        {
            get { return _logger; }
        }
    }
}
