using System;
using System.Collections;
using System.IO;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The database installer's action, run as an installer tool runs it: a context holding the command line's
    /// parameters, then Install. Under Mono the Windows access control calls are not supported.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// The test project has no reference to System.Configuration.Install (the installer's base), so the action is
        /// created and run by reflection.
        /// </summary>
        private static Hashtable install(params string[] commandLine)
        {
            object action = Activator.CreateInstance(Type.GetType("ConnectorDatabaseInstaller.DatabasePermissionsAction, ConnectorDatabaseInstaller", true));
            Type installer = action.GetType().BaseType;
            object context = Activator.CreateInstance(installer.Assembly.GetType("System.Configuration.Install.InstallContext"), new object[] { null, commandLine });
            installer.GetProperty("Context").SetValue(action, context);
            Hashtable state = new Hashtable();
            try
            {
                action.GetType().GetMethod("Install").Invoke(action, new object[] { state });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return state;
        }

        [Fact]
        public void InstallWithAFolderThrowsPlatformNotSupportedUnderMono()
        {
            string folder = Path.Combine(TestHost.Folder, "installer");
            Directory.CreateDirectory(folder);

            // Mono's InstallContext keeps a parameter's name as written, so the name is given without the leading '/'.
            Assert.Throws<PlatformNotSupportedException>(() => install("folder=" + folder));
        }

        [Fact]
        public void InstallWithoutAFolderOrWithAMissingOneChangesNothing()
        {
            Assert.Empty(install());
            Assert.Empty(install("folder=" + Path.Combine(TestHost.Folder, "no-such-folder")));
        }
    }
}
