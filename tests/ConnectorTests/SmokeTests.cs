using Xunit;

namespace ConnectorTests
{
    public class SmokeTests
    {
        [Fact]
        public void InstallerBuilds()
        {
            Assert.NotNull(typeof(ConnectorDatabaseInstaller.DatabasePermissionsAction));
        }
    }
}
