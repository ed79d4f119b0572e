using System;
using Xunit;

namespace PKIWeb.Tests
{
    /// <summary>
    /// The sign-in calls against the stand-in, with the first user of stubs/WebSvcPKI/users.txt.
    /// </summary>
    public class AuthAPITests
    {
        private const String ClearToken = "USERTOKEN-0001";

        private String userToken;

        public AuthAPITests()
        {
            StandIn.Start();
            SiteGlobal.IDTechSecurityKey = StandIn.Key;
            userToken = CryptorEngine.Encrypt(ClearToken, false);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LoginGivesTheUsersSessionKeySupervisorAndOperator(bool isTest)
        {
            String sessionKey = "", supervisor = "", op = "", response = "";
            Assert.True(AuthAPI.Login(isTest, userToken, "SUP-1234", "OP-5678", ClearToken, ref sessionKey, ref supervisor, ref op, ref response));
            Assert.Matches("^[0-9A-F]{32}$", sessionKey);
            // These names are the fourth and fifth fields of the user's line in users.txt.
            Assert.Equal("Ann Supervisor", supervisor);
            Assert.Equal("Ben Operator", op);
        }

        [Fact]
        public void LoginOfARefusedUserGivesTheDescription()
        {
            String sessionKey = "", supervisor = "", op = "", response = "";
            Assert.False(AuthAPI.Login(true, userToken, "SUP-1234", "OP-WRONG", ClearToken, ref sessionKey, ref supervisor, ref op, ref response));
            Assert.Equal("Operator key in UserToken doesn't match", response);
            Assert.Equal("", sessionKey);
        }

        [Fact]
        public void LoginWithAnotherClearTokenIsRefused()
        {
            String sessionKey = "", supervisor = "", op = "", response = "";
            Assert.False(AuthAPI.Login(true, userToken, "SUP-1234", "OP-5678", "USERTOKEN-0002", ref sessionKey, ref supervisor, ref op, ref response));
            Assert.Equal("Error:Internal server key and local key does not match", response);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PostLoginGivesTheSameAnswersThroughTheForm(bool isTest)
        {
            String sessionKey = "", supervisor = "", op = "", response = "";
            Assert.True(AuthAPI.PostLogin(isTest, userToken, "SUP-1234", "OP-5678", ClearToken, ref sessionKey, ref supervisor, ref op, ref response));
            Assert.Matches("^[0-9A-F]{32}$", sessionKey);
            Assert.Equal("Ann Supervisor", supervisor);
            Assert.Equal("Ben Operator", op);

            // The ref values left by the success above are reused; a wrong supervisor value gives
            // the supervisor message.
            Assert.False(AuthAPI.PostLogin(isTest, userToken, "SUP-WRONG", "OP-5678", ClearToken, ref sessionKey, ref supervisor, ref op, ref response));
            Assert.Equal("Supervisor key in UserToken doesn't match", response);

            // Without the website setting the form goes to AuthService or AuthService_Production.
            String website = SiteGlobal.AuthServiceWebsite;
            // try/finally puts the static website setting back even when the assertion fails, so
            // later tests still post to it.
            try
            {
                SiteGlobal.AuthServiceWebsite = "";
                Assert.True(AuthAPI.PostLogin(isTest, userToken, "SUP-1234", "OP-5678", ClearToken, ref sessionKey, ref supervisor, ref op, ref response));
            }
            finally
            {
                SiteGlobal.AuthServiceWebsite = website;
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AuthenticateUserGivesTheEncryptedReply(bool isTest)
        {
            WebParamAuth authParam = new WebParamAuth();
            authParam.UserToken = userToken;
            authParam.SupervisorSecurity = "SUP-1234";
            authParam.OperatorSecurity = "OP-5678";
            String errString = "";
            String result = AuthAPI.AuthenticateUser(authParam, isTest, ref errString);
            Assert.Equal("", errString);
            Assert.Matches("^<AuthWebService><UserToken>USERTOKEN-0001</UserToken><ServerSessionKey>[0-9A-F]{32}</ServerSessionKey>"
                + "<Supervisor>Ann Supervisor</Supervisor><Operator>Ben Operator</Operator></AuthWebService>$", CryptorEngine.Decrypt(result, false));
        }

        [Fact]
        public void AuthenticateUserKeepsTheRepliesOfTwoUsersAtOnceApart()
        {
            String[][] users = { new[] { ClearToken, "SUP-1234", "OP-5678" }, new[] { "USERTOKEN-0002", "SUP-4321", "OP-8765" } };
            String[] replies = new String[100];
            System.Threading.Thread[] threads = new System.Threading.Thread[2];
            for (int t = 0; t < threads.Length; t++)
            {
                // A for loop shares one variable across iterations, so the lambda captures this
                // copy; capturing t directly could hand a thread the value 2 and index past users.
                int first = t;
                threads[t] = new System.Threading.Thread(() =>
                {
                    // Thread 0 fills the even slots and thread 1 the odd ones, 50 calls each. For
                    // example, slot 5 belongs to thread 1 and must hold USERTOKEN-0002.
                    for (int i = first; i < replies.Length; i = i + 2)
                    {
                        WebParamAuth authParam = new WebParamAuth();
                        authParam.UserToken = CryptorEngine.Encrypt(users[first][0], false);
                        authParam.SupervisorSecurity = users[first][1];
                        authParam.OperatorSecurity = users[first][2];
                        String errString = "";
                        String result = AuthAPI.AuthenticateUser(authParam, true, ref errString);
                        // A failed call stores its error text, so the Contains check below shows
                        // that message.
                        replies[i] = result == "" ? errString : CryptorEngine.Decrypt(result, false);
                    }
                });
                threads[t].Start();
            }
            foreach (System.Threading.Thread thread in threads)
            {
                thread.Join();
            }
            for (int i = 0; i < replies.Length; i++)
            {
                Assert.Contains("<UserToken>" + users[i % 2][0] + "</UserToken>", replies[i]);
            }
        }

        [Fact]
        public void AuthenticateUserReportsASoapFault()
        {
            // The test server's values go unescaped, so an '&' makes the request no XML.
            WebParamAuth authParam = new WebParamAuth();
            authParam.UserToken = userToken;
            authParam.SupervisorSecurity = "SUP&1234";
            String errString = "";
            Assert.Equal("", AuthAPI.AuthenticateUser(authParam, true, ref errString));
            Assert.Equal("The request is not a SOAP envelope.", errString);
        }

        [Fact]
        public void ChangeUrlRepointsTheTestCaller()
        {
            WebParamAuth authParam = new WebParamAuth();
            authParam.UserToken = userToken;
            authParam.SupervisorSecurity = "SUP-1234";
            authParam.OperatorSecurity = "OP-5678";
            String errString = "";
            try
            {
                // An address on a port from StandIn.FreePort() makes the call fail, giving an
                // empty result and an error text.
                AuthAPI.ChangeUrl("http://localhost:" + StandIn.FreePort() + "/WebSvcPKI/Authentication.svc");
                Assert.Equal("", AuthAPI.AuthenticateUser(authParam, true, ref errString));
                Assert.NotEqual("", errString);

                AuthAPI.ChangeUrl(StandIn.Start() + "Authentication.svc");
                errString = "";
                Assert.NotEqual("", AuthAPI.AuthenticateUser(authParam, true, ref errString));
                Assert.Equal("", errString);
            }
            finally
            {
                // Restores the configured test address so later tests do not inherit the dead one.
                AuthAPI.ChangeUrl(SiteGlobal.WebSvcURI_Auth);
            }
        }
    }
}
