using RecordingServerBase;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Logs()
    {
        XmlLogger logger = new XmlLogger();
        logger.Add("A", "B", "msg", LogLevelType.Error);
        Assert.True(logger.HasError);
    }
}
