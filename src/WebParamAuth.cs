using System;

namespace PKIWeb
{
    /// <summary>
    /// The sign-in values that AuthAPI.AuthenticateUser sends to the authentication web service.
    /// </summary>
    public class WebParamAuth
    {
        public String UserToken
        {
            get;
            set;
        }
        public String ProductName
        {
            get;
            set;
        }
        public String SupervisorSecurity
        {
            get;
            set;
        }
        public String OperatorSecurity
        {
            get;
            set;
        }
    }
}
