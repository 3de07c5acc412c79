using Xunit;

namespace SensorViewer.Tests
{
    public class LibsTests
    {
    }
}
