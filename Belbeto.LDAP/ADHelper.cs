/*
 * Reads organizational units and user accounts from an LDAP directory through
 * System.DirectoryServices and returns them as DataTables keyed by entry GUIDs. Each constructor
 * binds RootDE to a path, and that path, RootDE and the stored Password are the state every query
 * starts from. OU queries run GetChildByRoot, which may add the start entry itself and then hands
 * off to the recursive GetChildOU. User queries run a paged subtree search in GetUserByRoot. The
 * by-name variants first find the named OU under RootDE and rebind it through GetEntry before
 * delegating, and IsAuthenticated binds separately with the caller's own credentials.
 */
using System;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Configuration;
using System.Data;
using Belbeto.Framework;

namespace Belbeto.LDAP
{
    public class ADHelper
    {
        private string LDAPPath;

        /// <summary>
        /// Starting entry for GetAllOU, GetAllUser and the by-name searches; GetEntry reuses its
        /// Username.
        /// </summary>
        private DirectoryEntry RootDE;

        /// <summary>
        /// Kept here because a DirectoryEntry's password cannot be read back; only the LDAPSync and
        /// three-argument constructors set it, so GetEntry passes null for the others.
        /// </summary>
        private string Password;

        /// <summary>
        /// Schema class name compared with SchemaClassName to tell OUs from every other kind of
        /// entry.
        /// </summary>
        private const string OrganizationalUnit = "organizationalUnit";
        private const string User = "user";

        /// <summary>
        /// Column names of the OU table; OrgId is also the user table's link to a user's parent OU.
        /// </summary>
        public const string OrgId = "OrgId";
        public const string OrgCode = "OrgCode";
        public const string OrgName = "OrgName";
        public const string OrgLevel = "OrgLevel";
        public const string ParentId = "ParentId";

        /// <summary>
        /// Column names of the user table built by GetUserByRoot.
        /// </summary>
        public const string UserId = "UserId";
        public const string UserName = "UserName";
        public const string LoginId = "LoginId";
        public const string IsActivated = "IsActivated";

        public static string SSOLDAPPath
        {
            get
            {
                // Read from the app settings on every access; the AppSettings indexer yields null
                // when the key is absent.
                return ConfigurationManager.AppSettings["SSOLDAPPath"];
            }
        }

        public ADHelper()
        {
            // Binds with no explicit credentials, and Password stays null.
            this.LDAPPath = SSOLDAPPath;
            RootDE = new DirectoryEntry(this.LDAPPath);
        }

        public ADHelper(string path)
        {
            this.LDAPPath = path;
            RootDE = new DirectoryEntry(path);
        }

        public ADHelper(LDAPSync config)
        {
            this.LDAPPath = config.Path;
            RootDE = new DirectoryEntry(config.Path, config.LoginName, config.Password);
            Password = config.Password;
        }

        public ADHelper(string path, string loginName, string password)
        {
            if (path.IndexOf(@"LDAP://") == -1)
            {
                path = "LDAP://" + path;
            }
            LDAPPath = path;
            RootDE = new DirectoryEntry(path, loginName, password);
            Password = password;
        }

        /// <summary>
        /// 登录验证方法
        /// </summary>
        /// <returns>true:验证通过,false:验证失败</returns>
        public bool IsAuthenticated(string loginId, string pwd)
        {
            // Binds with the caller's own credentials; RefreshCache forces the bind (Mono has no
            // NativeObject), and a bad login throws and returns false.
            DirectoryEntry entry = new DirectoryEntry(LDAPPath, loginId, pwd);
            try
            {
                entry.RefreshCache();

                DirectorySearcher searcher = new DirectorySearcher(entry);
                // Escaped so that characters such as * or ( in the login name are matched
                // literally.
                searcher.Filter = "(SAMAccountName=" + EscapeFilterValue(loginId) + ")";
                SearchResult result = searcher.FindOne();
                // The bind can succeed while the account lies outside LDAPPath's subtree; that
                // case also counts as a failure.
                if (result == null)
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }

        public DataTable GetAllOU(bool getProperty = true)
        {
            return GetChildByRoot(RootDE, getProperty);
        }

        /// <summary>
        /// Builds the OU table from rootDe downward; addRoot only has an effect when rootDe is
        /// itself an OU.
        /// </summary>
        public DataTable GetChildByRoot(DirectoryEntry rootDe, bool getProperty = true , bool addRoot =false)
        {
            DataTable table = new DataTable();
            table.Columns.Add(OrgId);
            table.Columns.Add(OrgCode);
            table.Columns.Add(OrgName);
            table.Columns.Add(ParentId);
            table.Columns.Add(OrgLevel);

            if (addRoot && rootDe.SchemaClassName.Equals(OrganizationalUnit))
            {
                DataRow row = table.NewRow();
                row[OrgId] = GetGuid(rootDe);
                row[OrgName] = Convert.ToString(rootDe.Properties["name"][0]);
                LogHelper.WriteFileLog(row[OrgId]+"|" + row[OrgName]);
                // ParentId stays DBNull unless the root's own parent is also an OU, so a top-level
                // OU has no parent.
                if (rootDe.Parent.SchemaClassName.Equals(OrganizationalUnit))
                {
                    row[ParentId] = GetGuid(rootDe.Parent);
                }
                if (getProperty)
                {
                    System.DirectoryServices.PropertyCollection coll = rootDe.Properties;
                    foreach (string name in coll.PropertyNames)
                    {
                        // Every attribute that has a value becomes a column the first time it is
                        // seen, and only its first value is kept; rows from entries lacking it
                        // keep DBNull there.
                        if (coll[name].Count > 0)
                        {
                            if (!table.Columns.Contains(name))
                            {
                                table.Columns.Add(name);
                            }
                            row[name] = coll[name][0];
                        }
                    }
                }
                table.Rows.Add(row);
            }

            // The root row, if any, is added first, so parents come before their children.
            return GetChildOU(rootDe, table, getProperty);
        }

        public DataTable GetChildOUByOUName(string ouName, bool getProperty = true, bool addRoot = false)
        {
            // FindOne takes the first OU whose OU attribute matches; when there is none, a plain
            // Exception is thrown.
            DirectorySearcher srcher = new DirectorySearcher(RootDE, "(&(objectClass=organizationalUnit)(OU=" + EscapeFilterValue(ouName) + "))");
            SearchResult result = srcher.FindOne();
            if (result == null)
            {
                throw new Exception("部门不存在");
            }
            return GetChildByRoot(GetEntry(result), getProperty, addRoot);
        }

        /// <summary>
        /// Depth-first walk: each OU child gets a row and is then descended into before its next
        /// sibling, so a parent's row always precedes its children's rows. Entries of any other
        /// class, such as plain containers, are neither listed nor searched through.
        /// </summary>
        private DataTable GetChildOU(DirectoryEntry rootDe, DataTable table , bool getProperty = true)
        {
            foreach (DirectoryEntry child in rootDe.Children)
            {
                if (child.SchemaClassName.Equals(OrganizationalUnit))
                {
                    DataRow row = table.NewRow();
                    row[OrgId] = GetGuid(child);
                    row[OrgName] = Convert.ToString(child.Properties["name"][0]);
                    LogHelper.WriteFileLog(row[OrgId] + "|" + row[OrgName]);
                    // Children of a non-OU root, such as the domain itself, get no ParentId and
                    // act as top-level units.
                    if (rootDe.SchemaClassName.Equals(OrganizationalUnit))
                    {
                        row[ParentId] = GetGuid(child.Parent);
                    }
                    if (getProperty)
                    {
                        System.DirectoryServices.PropertyCollection coll = child.Properties;
                        foreach (string name in coll.PropertyNames)
                        {
                            if (coll[name].Count > 0)
                            {
                                if (!table.Columns.Contains(name))
                                {
                                    table.Columns.Add(name);
                                }
                                row[name] = coll[name][0];
                            }
                        }
                    }
                    table.Rows.Add(row);
                    if (child.Children != null)
                    {
                        GetChildOU(child, table, getProperty);
                    }
                }
            }
            return table;
        }

        public DataTable GetAllUser(bool getProperty = true)
        {
            return GetUserByRoot(RootDE, getProperty);
        }

        /// <summary>
        /// One subtree search for person users under rootDe; only users whose immediate parent is
        /// an OU are kept, and users in any other container are dropped.
        /// </summary>
        public DataTable GetUserByRoot(DirectoryEntry rootDe, bool getProperty = true)
        {
            DataTable table = new DataTable();
            table.Columns.Add(UserId);
            table.Columns.Add(UserName);
            table.Columns.Add(LoginId);
            table.Columns.Add(OrgId);
            table.Columns.Add(IsActivated);

            DirectorySearcher sc = new DirectorySearcher(rootDe, "(&(objectCategory=person)(objectClass=user))");
            // A nonzero PageSize makes the search paged, so results are not cut off at the
            // server's size limit.
            sc.PageSize = 10000;           
            foreach (SearchResult r in sc.FindAll())
            {
                // Rebound through GetEntry so that Parent and the property reads use RootDE's
                // account.
                DirectoryEntry child = GetEntry(r);               
                DirectoryEntry parent = child.Parent;
                
                if (parent != null && parent.SchemaClassName.Equals(OrganizationalUnit))
                {
                    DataRow row = table.NewRow();
                    row[UserId] = GetGuid(child);
                    row[UserName] = Convert.ToString(child.Properties["name"][0]);
                    row[OrgId] = GetGuid(parent);
                    row[LoginId] = Convert.ToString(child.Properties["sAMAccountName"][0]);
                    int uac = Convert.ToInt32(child.Properties["userAccountControl"][0]);
                    LogHelper.WriteFileLog(row[UserId] + "|" + row[LoginId]);
                    // Bit 0x02 is the account-disabled flag: 512 (0x200) gives "1", and 514
                    // (0x202) gives "0".
                    row[IsActivated] = (uac & 0x02) != 0x02 ? "1" : "0";
                    if (getProperty)
                    {
                        System.DirectoryServices.PropertyCollection coll = child.Properties;
                        foreach (string name in coll.PropertyNames)
                        {
                            if (coll[name].Count > 0)
                            {
                                if (!table.Columns.Contains(name))
                                {
                                    table.Columns.Add(name);
                                }
                                row[name] = coll[name][0];
                            }
                        }
                    }
                    table.Rows.Add(row);
                }             
            }
            return table;
        }

        /// <summary>
        /// Same OU lookup as GetChildOUByOUName, then lists users at any depth below that OU,
        /// always with all properties.
        /// </summary>
        public DataTable GetUserByOUName(string ouName)
        {
            DirectorySearcher srcher = new DirectorySearcher(RootDE, "(&(objectClass=organizationalUnit)(OU=" + EscapeFilterValue(ouName) + "))");
            SearchResult result = srcher.FindOne();
            if (result == null)
            {
                throw new Exception("部门不存在");
            }
            return GetUserByRoot(GetEntry(result));
        }

        /// <summary>
        /// The entry of a search result, bound with RootDE's account (Mono's GetDirectoryEntry binds
        /// with none).
        /// </summary>
        private DirectoryEntry GetEntry(SearchResult result)
        {
            return new DirectoryEntry(result.Path, RootDE.Username, Password);
        }

        /// <summary>
        /// The entry's objectGUID (AD), else its entryUUID (OpenLDAP), which is loaded only when named;
        /// Mono does not implement DirectoryEntry.Guid.
        /// </summary>
        private static Guid GetGuid(DirectoryEntry entry)
        {
            if (entry.Properties["objectGUID"].Value == null)
            {
                entry.RefreshCache(new string[] { "entryUUID" });
                // entryUUID is text in hyphenated GUID form, parsed by the string constructor;
                // objectGUID below is the 16 raw bytes.
                return new Guid(Convert.ToString(entry.Properties["entryUUID"].Value));
            }
            return new Guid((byte[])entry.Properties["objectGUID"].Value);
        }

        /// <summary>
        /// 转义LDAP查询条件中的特殊字符
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty input come back unchanged; concatenated into a filter, null adds
                // nothing after the attribute name.
                return value;
            }
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                // Each of the five filter-special characters becomes a backslash and two hex
                // digits, so a*(b) becomes a\2a\28b\29.
                switch (c)
                {
                    case '\\':
                        escaped.Append(@"\5c");
                        break;
                    case '*':
                        escaped.Append(@"\2a");
                        break;
                    case '(':
                        escaped.Append(@"\28");
                        break;
                    case ')':
                        escaped.Append(@"\29");
                        break;
                    case '\0':
                        escaped.Append(@"\00");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }
    }
}
