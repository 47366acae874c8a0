/*
 * Plain data holder for one directory account's login id, names, contact details, description,
 * department and password, all settable strings with no logic.
 */
namespace Belbeto.LDAP
{
    public class DomainUser
    {
        public string LoginId
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string UserPrincipalName
        {
            get;
            set;
        }

        public string Telephone
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Department
        {
            get;
            set;
        }

        public string UserPwd
        {
            get;
            set;
        }
    }
}
