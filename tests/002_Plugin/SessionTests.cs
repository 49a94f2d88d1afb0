/*
 * Checks that setting Session after construction passes the new host both to the repositories and
 * to the file URL builder. The repositories are inspected through CORRepository's private context
 * field.
 */
using System.Reflection;
using SELTARIX.Library.Cor.Context;
using TELSALIA.Prideren.Plugin;
using TELSALIA.Prideren.Plugin.Classes;
using Xunit;

namespace Prideren.Tests.Plugin
{
    public class SessionTests
    {
        [Fact]
        public void UOW_session_reaches_the_repositories()
        {
            var uow = new CORContextUOW(new StartupParameters { Host = "http://old/" }, "token");
            uow.Session = new StartupParameters { Host = "http://new/" };
            var context = (CORContext)typeof(CORRepository).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(uow.FAQs);
            Assert.Equal("http://new/", context.Host);
            Assert.Equal("http://new/api/files/7", uow.Files(7));
        }
    }
}
