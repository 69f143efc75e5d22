/*
 * Tests that ApiServerTokenManager keeps one valid token at a time, that a token and its name can
 * be read back through a new instance, and that a revoked token fails. Each test starts from an
 * emptied temporary user folder from the shared fixture, so no token from an earlier test can be
 * read back.
 */
using System;
using System.IO;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// The REST API's access tokens, kept in tokens.json under a temporary user folder.
    /// </summary>
    [Collection(UserFolderCollection.Name)]
    public class ApiServerTokenManagerTests
    {
        public ApiServerTokenManagerTests(UserFolderFixture userFolder)
        {
            // Clearing here works per test because xUnit builds a new instance of the class for
            // every test, while the fixture itself is shared by the whole collection.
            userFolder.Clear();
        }

        [Fact]
        public void GeneratedTokenValidatesAndSurvivesANewInstance()
        {
            string token = new ApiServerTokenManager().GenerateToken("browser");

            var reloaded = new ApiServerTokenManager();

            Assert.True(reloaded.ValidateToken(token));
            Assert.Equal("browser", reloaded.GetAllTokens()[token]);
        }

        [Fact]
        public void NewTokenReplacesTheEarlierOne()
        {
            var manager = new ApiServerTokenManager();
            string first = manager.GenerateToken("first");
            string second = manager.GenerateToken("second");

            Assert.False(manager.ValidateToken(first));
            Assert.True(manager.ValidateToken(second));
            // A new instance checks that the stored tokens lost the first token as well, not only
            // this instance's memory.
            Assert.False(new ApiServerTokenManager().ValidateToken(first));
        }

        [Fact]
        public void RevokedTokenFails()
        {
            var manager = new ApiServerTokenManager();
            string token = manager.GenerateToken("browser");

            manager.RevokeToken(token);

            Assert.False(manager.ValidateToken(token));
            // HasTokens being false on a fresh instance shows that revoking the only token also
            // removed it from what is stored.
            Assert.False(new ApiServerTokenManager().HasTokens());
        }
    }
}
