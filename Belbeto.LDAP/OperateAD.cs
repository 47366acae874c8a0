using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;

namespace Belbeto.LDAP
{
    /// <summary>
    /// Account, unit and group maintenance, bound to the domain with fixed admin credentials.
    /// </summary>
    public class OperateAD
    {
        #region Constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="domain">域名称</param>
        /// <param name="domainIp">域IP</param>
        /// <param name="adUser">域用户名</param>
        /// <param name="adPwd">域用户密码</param>
        public OperateAD(string domain, string domainIp, string adUser, string adPwd)
        {
            // The host and domain are stored as given; every later path is built from the two
            // derived fields set below.
            _domain = domain;
            _domainIp = domainIp;
            adminUser = adUser;
            adminPwd = adPwd;
            _ldapIdentity = "LDAP://" + _domainIp + "/";
            // A domain name becomes its DN suffix: "a.b.c" gives "DC=a,DC=b,DC=c". Empty parts
            // from doubled dots are dropped.
            foreach (var str in _domain.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // _suffixPath starts as null, and string concatenation treats null as empty, so
                // the first pass gives "DC=a," and each later pass appends its own "DC=x,".
                _suffixPath += "DC=" + str + ",";
            }
            // The last pass leaves a trailing comma, removed here. With an empty domain the loop
            // never runs, _suffixPath is still null and this call throws.
            _suffixPath = _suffixPath.TrimEnd(new char[] { ',' });
            // Runs a search straight away, so a wrong host or bad admin credentials make the
            // constructor throw.
            Checked();
        }

        /// <summary>
        /// 检测可用性
        /// </summary>
        private void Checked()
        {
            var de = new DirectoryEntry(GetDomainPath(), adminUser, adminPwd, AuthenticationTypes.Secure);
            //检查是否存在
            var search = new DirectorySearcher(de);
            const string filter = "(&(objectCategory=user)(sAMAccountName={0}))";

            // The admin's own login is the value searched for, escaped like every other filter
            // value in this class.
            search.Filter = string.Format(filter, EscapeFilterValue(adminUser));

            // The result is discarded; only whether the bind and search complete without throwing
            // matters.
            search.FindOne();
        }

        #endregion

        #region User Method

        /// <summary>
        /// 添加域用户账户
        /// </summary>
        /// <param name="organizeName">组织单位</param>
        /// <param name="user">域用户对象</param>
        /// <returns>true-成功,false-失败</returns>
        public bool AddADAccount(string organizeName, DomainUser user)
        {
            // de is declared before the try so the finally block can dispose the container entry
            // on success and on failure; the new user entry is not disposed here.
            DirectoryEntry de = null;
            try
            {
                // An empty unit name counts as existing and maps to the CN=Users container.
                if (ExistOU(organizeName) && user != null)
                {
                    de = new DirectoryEntry(GetOrganizeNamePath(organizeName), adminUser, adminPwd, AuthenticationTypes.Secure);
                    // The relative name is built from UserName, so the CN is the display name
                    // while sAMAccountName carries LoginId; a second user with the same UserName
                    // in the same container fails at commit.
                    var newuser = de.Children.Add("CN=" + user.UserName, "user");
                    newuser.Properties["objectClass"].Value = "user";
                    newuser.Properties["sAMAccountName"].Add(user.LoginId);

                    // Optional attributes are written only when they have a value, so empty
                    // strings are never sent to the directory.
                    if (!string.IsNullOrEmpty( user.UserPrincipalName ))
                        newuser.Properties["userPrincipalName"].Value = user.UserPrincipalName;
                    // name, displayName and sn all receive UserName; GetAdUserInfo later reads
                    // UserName back from displayName.
                    newuser.Properties["name"].Value = user.UserName;
                    newuser.Properties["displayName"].Value = user.UserName;
                    newuser.Properties["sn"].Value = user.UserName;

                    if (user.Telephone != null && user.Telephone != string.Empty)
                        newuser.Properties["telephoneNumber"].Value = user.Telephone;

                    if (user.Email != null && user.Email != string.Empty)
                        newuser.Properties["mail"].Value = user.Email;

                    // After the optional attributes the entry is committed once so it exists in
                    // the directory, since SetPassword acts on an existing object;
                    // userAccountControl is then set and committed a second time. 0x10200 is
                    // 66048, which contains the 512 bit (0x200) and has bit 0x2 clear, so the
                    // account starts enabled.
                    if (user.Description != null && user.Description != string.Empty)
                        newuser.Properties["description"].Value = user.Description;
                    //保存数据到目录
                    newuser.CommitChanges();
                    //设置用户密码
                    if (!string.IsNullOrEmpty(user.UserPwd))
                        newuser.Invoke("SetPassword", new object[] { user.UserPwd });

                    //设置正常用户
                    //512 - 正常用户
                    //514 - 禁用用户
                    newuser.Properties["userAccountControl"].Value = 0x10200.ToString();

                    //保存新创建的用户账户
                    newuser.CommitChanges();
                    // The method returns true or throws; a missing unit or a null user never
                    // yields false.
                    return true;
                }
                else
                {
                    throw new Exception("域中不存在直属组织单位“" + organizeName + "！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // de stays null when the unit check fails before any bind, so there is nothing to
                // dispose.
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 移动域用户账户
        /// </summary>
        /// <param name="organizeName">组织单位路径（xxx/xxx/xxx）</param>
        /// <param name="loginId">登录ID</param>
        /// <returns>true-成功,false-失败</returns>
        public bool MoveADAccount(string organizeName, string loginId)
        {
            DirectoryEntry de = null;
            try
            {
                // A null loginId or a unit that ExistOU cannot find leads to the exception below,
                // which is rethrown to the caller.
                if (ExistOU(organizeName) && loginId != null)
                {
                    de = new DirectoryEntry(GetOrganizeNamePath(organizeName), adminUser, adminPwd, AuthenticationTypes.Secure);
                    // FindObject searches the whole domain by sAMAccountName; if it returns null,
                    // the MoveTo call throws and the error reaches the caller.
                    DirectoryEntry theUser = this.FindObject("user", loginId);
                    // MoveTo keeps the same object and changes only its container.
                    theUser.MoveTo(de);
                    theUser.CommitChanges();
                    return true;
                }
                else
                {
                    throw new Exception("在域中不存在直属组织单位“" + organizeName + "！");                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 修改域用户账户
        /// </summary>
        /// <param name="oldUserName">原用户名</param>
        /// <param name="newUserName">新用户名</param>
        /// <returns>true-成功,false-失败</returns>
        public bool RenameUser(string oldUserName, string newUserName)
        {
            try
            {
                // oldUserName is matched against sAMAccountName by FindObject, not against the CN
                // being replaced.
                DirectoryEntry rDe = this.FindObject("user", oldUserName);

                if (rDe != null)
                {
                    // Only the CN changes; sAMAccountName is left as it was.
                    rDe.Rename("CN=" + newUserName);
                    rDe.CommitChanges();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a CN already used in the same container, returns false.
                return false;
            }
        }
        
        /// <summary>
        /// 启用域用户账户
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <returns>true-成功,false-失败</returns>
        public bool EnableAccount(string userName)
        {
                // There is no try block: if FindObject finds nothing it returns null, and the
                // property access below throws to the caller.
                DirectoryEntry rDe = FindObject("user", userName);

                // Clears bit 0x2: 514 becomes 512.
                int val = Convert.ToInt32(rDe.Properties["userAccountControl"].Value);
                // The new value is written back as a decimal string, the same form AddADAccount
                // uses.
                rDe.Properties["userAccountControl"].Value = (val & ~0x2).ToString();
                
                rDe.CommitChanges();
                // Close releases the admin-bound entry that FindObject created for this call.
                rDe.Close();
                return true;
        }

        /// <summary>
        /// 禁用域用户账户
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <returns>true-成功,false-失败</returns>
        public bool DisableAccount(string userName)
        {
                // Same lookup as EnableAccount, with no error handling, so a failure throws rather
                // than returning false.
                DirectoryEntry rDe = FindObject("user", userName);
                int val = Convert.ToInt32(rDe.Properties["userAccountControl"].Value);
                // Sets bit 0x2: 512 becomes 514.
                rDe.Properties["userAccountControl"].Value = (val | 0x0002).ToString();
                // Setting the bit is idempotent: an already disabled 514 stays 514 because 514 | 2
                // is 514.
                rDe.CommitChanges();
                rDe.Close();
                return true;
        }

        /// <summary>
        /// 重新设置域用户密码
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <param name="password">密码</param>
        /// <returns>true-成功,false-失败</returns>
        public bool SetUserPassword(string userName, string password)
        {
            try
            {
                // FindObject binds the returned entry with the admin account, so the reset runs
                // with that account's rights.
                DirectoryEntry rDe = this.FindObject("user", userName);
                if (rDe != null)
                {
                    // SetPassword is an admin reset and does not need the old password.
                    rDe.Invoke("SetPassword", new object[] { password });
                    rDe.CommitChanges();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 更改域用户密码
        /// </summary>
        /// <param name="username">登录ID</param>
        /// <param name="oldpwd">旧密码</param>
        /// <param name="newpwd">新密码</param>
        /// <returns>true-成功,false-失败</returns>
        public bool ChangePassword(string username, string oldpwd, string newpwd)
        {
            try
            {
                // The entry comes from FindObject, bound with the admin account like every other
                // user lookup here.
                DirectoryEntry entry = this.FindObject("user", username);
                if (entry != null)
                {
                    // ChangePassword needs the current password, and any rejection returns false.
                    entry.Invoke("ChangePassword", new object[] { oldpwd, newpwd });
                    entry.CommitChanges();
                    // Close runs only on the success path; on failure the entry is not closed
                    // explicitly.
                    entry.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除域用户账户
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <returns>true-成功,false-失败</returns>
        public bool DeleteADAccount(string userName)
        {
            try
            {
                // The login is searched domain-wide, so the user is removed from whichever
                // container currently holds it.
                DirectoryEntry rde = this.FindObject("user", userName);
                if (rde != null)
                {
                    // The parent is bound with admin credentials so the child can be removed from
                    // it.
                    using (DirectoryEntry de = new DirectoryEntry(rde.Parent.Path, adminUser, adminPwd))
                    {
                        // Removal happens through the parent's Children collection, using the
                        // parent entry bound just above.
                        de.Children.Remove(rde);
                        de.CommitChanges();
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Group Method

        /// <summary>
        /// 建立组织单位
        /// </summary>
        /// <param name="name">组织单位名称</param>
        /// <param name="parentOrganizeUnit">上级单位路径</param>
        /// <returns>true-成功；false-失败</returns>
        public DirectoryEntry CreateOrganizeUnit(string name, string parentOrganizeUnit)
        {
            DirectoryEntry de = null;
            try
            {
                // An empty parentOrganizeUnit resolves to CN=Users, so the unit is then created
                // inside that container; name "X" with parent "A" gives OU=X,OU=A,DC=a,DC=b.
                de = new DirectoryEntry(GetOrganizeNamePath(parentOrganizeUnit), adminUser, adminPwd, AuthenticationTypes.Secure);
                DirectoryEntry newOrganizeUnit = de.Children.Add("OU=" + name, "organizationalUnit");
                newOrganizeUnit.Properties["objectClass"].Value = "organizationalUnit";
                newOrganizeUnit.Properties["name"].Value = name;
                newOrganizeUnit.CommitChanges();
                // The returned entry stays bound with admin credentials and is not disposed here,
                // so the caller owns it. Only DirectoryServicesCOMException is caught; other
                // exception types propagate.
                return newOrganizeUnit;
            }
            catch (DirectoryServicesCOMException e)
            {
                // On failure this returns an unbound entry rather than null.
                return new DirectoryEntry();
            }
            finally
            {
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 删除组织单位
        /// </summary>
        /// <param name="name">组织单位名称</param>
        /// <param name="parentOrganizeUnit">上级单位路径</param>
        /// <returns>true-成功；false-失败</returns>
        public bool DeleteOrganizeUnit(string name, string parentOrganizeUnit)
        {
            DirectoryEntry de = null;
            try
            {
                // The parent path is built the same way as in CreateOrganizeUnit, so an empty
                // parent points at CN=Users.
                de = new DirectoryEntry(GetOrganizeNamePath(parentOrganizeUnit), adminUser, adminPwd, AuthenticationTypes.Secure);
                // Find throws if the unit is missing, and that ends in false.
                DirectoryEntry ou = de.Children.Find("OU=" + name, "organizationalUnit");
                de.Children.Remove(ou);
                ou.CommitChanges();

                return true;
            }
            catch (DirectoryServicesCOMException e)
            {
                // Only directory COM errors become false; other exception types reach the caller.
                return false;
            }
            finally
            {
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 添加组
        /// </summary>
        /// <param name="name">组名称</param>
        /// <param name="OrganizeUnit">组织单位路径</param>
        /// <returns>true-成功,false-失败</returns>
        public bool CreateGroup(string name, string OrganizeUnit)
        {
            DirectoryEntry de = null;
            try
            {
                // The group is created as "CN=" + name inside the unit path; an empty path places
                // it in CN=Users.
                de = new DirectoryEntry(GetOrganizeNamePath(OrganizeUnit), adminUser, adminPwd, AuthenticationTypes.Secure);
                DirectoryEntry newGroup = de.Children.Add("CN=" + name, "group");
                newGroup.Properties["objectClass"].Value = "group";
                // A name already used in the container makes this commit fail, which the catch
                // turns into false.
                newGroup.CommitChanges();
                return true;
            }
            catch (DirectoryServicesCOMException e)
            {
                return false;
            }
            finally
            {
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="name">组名称</param>
        /// <param name="OrganizeUnit">组织单位路径</param>
        /// <returns></returns>
        public bool DeleteGroup(string name, string OrganizeUnit)
        {
            DirectoryEntry de = null;
            try
            {
                de = new DirectoryEntry(GetOrganizeNamePath(OrganizeUnit), adminUser, adminPwd, AuthenticationTypes.Secure);
                // Find with class "group" looks for a group named CN=name directly under the unit;
                // if none exists Find throws and the method returns false.
                DirectoryEntry newGroup = de.Children.Find("CN=" + name, "group");
                de.Children.Remove(newGroup);
                newGroup.CommitChanges();
                return true;
            }
            catch (DirectoryServicesCOMException e)
            {
                return false;
            }
            finally
            {
                if (de != null)
                {
                    de.Dispose();
                }
            }
        }

        /// <summary>
        /// 用户分组
        /// </summary>
        /// <param name="userName">用户登录ID</param>
        /// <param name="groupName">组名</param>
        /// <param name="groupPath">组路径</param>
        /// <returns>true-成功;false-失败</returns>
        public bool AddUserToGroup(string userName, string groupName, string groupPath)
        {
            DirectoryEntry groupEntry = null;
            DirectoryEntry userEntry = null;

            try
            {
                // ExistGroup looks for CN=groupName directly under the unit path and ExistUser
                // searches the domain by login; both return an unbound entry instead of null when
                // nothing is found.
                groupEntry = ExistGroup(groupName, groupPath);
                userEntry = ExistUser(userName);
                if (groupEntry != null && userEntry != null)
                {
                    // The user is linked through its distinguishedName in the group's member
                    // attribute.
                    groupEntry.Properties["member"].Add(userEntry.Properties["distinguishedName"].Value);
                    // The change is written through the group entry bound with the admin account.
                    groupEntry.CommitChanges();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as a commit the directory rejects, returns false.
                return false;
            }
        }

        #endregion

        #region General Method

        /// <summary>
        /// 查找域属性
        /// </summary>
        /// <param name="category">分类（组、用户等）</param>
        /// <param name="loginId">登录ID</param>
        /// <returns>DirectoryEntry</returns>
        public DirectoryEntry FindObject(string category, string loginId)
        {
                // Only outEntry leaves this method; de and deSearch are disposed in finally, and
                // outEntry is a separate binding to the result's own path, so the caller owns it.
                DirectoryEntry de = null;
                DirectorySearcher deSearch = null;
                DirectoryEntry outEntry = null;
                try
                {
                    de = new DirectoryEntry(GetDomainPath(), adminUser, adminPwd, AuthenticationTypes.Secure);
                    // A DirectorySearcher uses subtree scope by default, so the search covers the
                    // whole domain below the root.
                    deSearch = new DirectorySearcher(de);
                    // Only loginId is escaped; category is placed into the filter as it is.
                    string filter = "(&(objectCategory=" + category + ")(sAMAccountName={0}))";
                    // For example FindObject("user", "ab*") produces
                    // (&(objectCategory=user)(sAMAccountName=ab\2a)), so the star is matched
                    // literally.
                    deSearch.Filter = string.Format(filter, EscapeFilterValue(loginId));

                    // FindOne returns only the first match.
                    SearchResult userResult = deSearch.FindOne();
                    if (userResult != null)
                    {
                        // A new entry is bound to the result's path with admin credentials, so any
                        // change made through it runs with that account.
                        outEntry = new DirectoryEntry(userResult.Path, adminUser, adminPwd, AuthenticationTypes.Secure);
                    }
                    return outEntry;
                }
                catch (Exception ex)
                {
                    // Any error, including a failed bind, gives null, the same result as no match.
                    return null;
                }
                finally
                {
                    if (deSearch != null)
                    {
                        deSearch.Dispose();
                    }
                    if (de != null)
                    {
                        de.Dispose();
                    }
                }
        }

        #endregion

        #region 信息结构&私有方法
       
        /// <summary>
        /// 获取域用户信息
        /// </summary>
        /// <param name="loginId">登录ID</param>
        /// <returns>域用户对象</returns>
        public DomainUser GetAdUserInfo(string loginId)
        {
            // user stays null when FindObject finds no account, so callers must check for null.
            DomainUser user = null;
            DirectoryEntry de = this.FindObject("user", loginId);
            if (de != null)
            {
                user = new DomainUser();
                // Attributes missing on the directory object leave the matching field null.
                if (de.Properties["samAccountName"].Value != null)
                    user.LoginId = de.Properties["samAccountName"].Value.ToString();

                // UserName comes from displayName, which AddADAccount fills with the same value as
                // name and sn.
                if (de.Properties["displayName"].Value != null)
                    user.UserName = de.Properties["displayName"].Value.ToString();

                if (de.Properties["userPrincipalName"].Value != null)
                    user.UserPrincipalName = de.Properties["userPrincipalName"].Value.ToString();
                if (de.Properties["telephoneNumber"].Value != null)
                    user.Telephone = de.Properties["telephoneNumber"].Value.ToString();

                if (de.Properties["mail"].Value != null)
                    user.Email = de.Properties["mail"].Value.ToString();

                if (de.Properties["description"].Value != null)
                    user.Description = de.Properties["description"].Value.ToString();

                // Department is not written by AddADAccount; it is filled only when the directory
                // object already has it.
                if (de.Properties["Department"].Value != null)
                    user.Department = de.Properties["Department"].Value.ToString();
            }
            return user;
        }

        /// <summary>
        /// 按账户名称查找用户,非ad的登录名
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="username">账户名称</param>
        /// <returns>DirectoryEntry</returns>
        private DirectoryEntry GetUser(string path, string username)
        {
            // path is used exactly as given, not built from a unit name as in the other lookups.
            try
            {
                DirectoryEntry entry = new DirectoryEntry(path, adminUser, adminPwd);
                DirectorySearcher search = new DirectorySearcher(entry);
                // Matches on cn (the display name), not on the login name.
                search.Filter = "(&(objectClass=user)(cn=" + EscapeFilterValue(username) + "))";
                // Subtree scope covers everything below path, and FindOne keeps only the first
                // object whose cn matches.
                search.SearchScope = SearchScope.Subtree;
                SearchResult sr = search.FindOne();

                if (sr != null)
                {
                    // GetDirectoryEntry is used here, unlike FindObject, which builds a fresh
                    // admin-bound entry from the result's path.
                    DirectoryEntry de = sr.GetDirectoryEntry();
                    return de;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any error, including a failed bind, returns null, the same as no match.
                return null;
            }
        }
        
        /// <summary>
        /// 查询验证AD用户账户的属性
        /// </summary>
        /// <param name="userName">登录ID/账户全称</param>
        /// <returns></returns>
        private List<string> AccessADQuery(string userName)
        {
            //查询开始位置
            DirectoryEntry entry = new DirectoryEntry(GetDomainPath(), adminUser, adminPwd);//GetDomainPath()==_ldapIdentity+_suffixPath
            // The search starts at the domain root, bound with the admin account.
            DirectorySearcher searcher = new DirectorySearcher(entry);

            string adstatic = string.Empty;
            List<string> info = new List<string>();
            try
            {
                //查询用户SAMAccountName的userPrincipalName(UPN)属性
                searcher.Filter = "(SAMAccountName=" + EscapeFilterValue(userName) + ")";
                // PropertiesToLoad asks the server for just the listed attributes instead of every
                // attribute on the object.
                searcher.PropertiesToLoad.Add("SAMAccountName");
                searcher.PropertiesToLoad.Add("Name");
                searcher.PropertiesToLoad.Add("displayName");
                searcher.PropertiesToLoad.Add("mail");
                searcher.PropertiesToLoad.Add("sn");
                searcher.PropertiesToLoad.Add("description");
                searcher.PropertiesToLoad.Add("Department");
                searcher.PropertiesToLoad.Add("userPrincipalName");
                searcher.PropertiesToLoad.Add("physicalDeliveryOfficeName");
                searcher.PropertiesToLoad.Add("telephoneNumber");
                SearchResult user = searcher.FindOne();
                if (user != null)
                {
                    // adstatic keeps growing, so each added entry holds every line read so far.
                    foreach (string propertyName in user.Properties.PropertyNames)
                    {
                        // A multi-valued attribute yields one line per value.
                        foreach (object obj in user.Properties[propertyName])
                        {
                            adstatic = adstatic + propertyName + " = " + obj + Environment.NewLine;
                            // For example, with "mail = x" read before "sn = y", the list holds
                            // "mail = x" and then "mail = x" followed by "sn = y", each line
                            // ending in a newline.
                            info.Add(adstatic);
                        }
                    }
                    return info;
                }
                return info;
            }
            catch (Exception ex1)
            {
                // On an error the list built so far is returned, so it can be partly filled.
                return info ;
            }
            finally
            {
                // The searcher and entry are disposed on every path, including the early returns
                // above.
                if (searcher != null)
                {
                    searcher.Dispose();
                }
                if (entry != null)
                {
                    entry.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 查询域用户是否存在
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <returns>返回DirectoryEntry</returns>
        private DirectoryEntry ExistUser(string userName)
        {
            try
            {
                DirectoryEntry entry = null;
                // FindObject already turns errors into null, so the catch below is reached only by
                // unexpected failures.
                entry = this.FindObject("user", userName);
                if (entry != null)
                {
                    return entry;
                }
                else
                {
                    // new DirectoryEntry() has no path; callers get a non-null object even when no
                    // user matched.
                    return new DirectoryEntry();
                }
            }
            catch (Exception ex)
            {
                return new DirectoryEntry();
            }
        }

        /// <summary>
        /// 查询组是否存在
        /// </summary>
        /// <param name="groupName">组名</param>
        /// <param name="groupPath">组路径</param>
        /// <returns>DirectoryEntry</returns>
        private DirectoryEntry ExistGroup(string groupName, string groupPath)
        {
            DirectoryEntry de = null;
            try
            {
                // The unit path is built by GetOrganizeNamePath, so an empty groupPath looks in
                // CN=Users.
                DirectoryEntry newGroup = new DirectoryEntry(GetOrganizeNamePath(groupPath), adminUser, adminPwd, AuthenticationTypes.Secure);
                // Find without a class name matches any child named CN=groupName. When no such
                // child exists Find throws, and the catch returns an unbound entry.
                de = newGroup.Children.Find("CN=" + groupName); 
                if(de != null)
                {
                    return de;
                }
                else
                {
                    return new DirectoryEntry();
                }
            }
            catch (Exception ex)
            {
                return new DirectoryEntry();
            }
        }

        /// <summary>
        /// 查询验证组织单位是否存在
        /// </summary>
        /// <param name="organizeName">组织单位路径</param>
        /// <returns>true-存在,false-不存在</returns>
        private bool ExistOU(string organizeName)
        {
            // An empty name counts as existing, matching SplitOrganizeNameToDN, which maps it to
            // the CN=Users container.
            if (string.IsNullOrEmpty(organizeName))
            {
                return true;
            }
            // Only the last path segment is looked up under the parent of the built path, so "A/B"
            // checks for B inside A.
            string[] split = organizeName.Split(new char[] { '/' });
            // Only '/' is split here, while SplitOrganizeNameToDN also splits on '\', so "A\B" is
            // looked up as the single name "A\B".
            string name = split[split.Length - 1].ToString();
            DirectoryEntry app = null;            

            try
            {
                app = new DirectoryEntry(GetOrganizeNamePath(organizeName), adminUser, adminPwd, AuthenticationTypes.Secure);
                // Find throws when the child is missing, so a missing unit normally returns false
                // through the catch rather than the null check.
                DirectoryEntry de = app.Parent.Children.Find("OU=" + name);
                if (de != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        } 

        /// <summary>
        /// 根据组织单位路径(xxx/xxx/xxx)生成路径
        /// </summary>
        /// <param name="organizeUnit">组织单位路径(xxx/xxx/xxx)</param>
        /// <returns>生成路径，如LDAP://机器名/OU=XXX,OU=XXX,DC=XXX</returns>
        public string GetOrganizeNamePath(string organizeUnit)
        {
            StringBuilder ldappath = new StringBuilder();
            ldappath.Append(_ldapIdentity);

            return ldappath.Append(SplitOrganizeNameToDN(organizeUnit)).ToString();
        }

        /// <summary>
        /// 取得用户默认的path
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <returns>域用户路径</returns>
        private string GetUserPath(string userName)
        {
            StringBuilder ldappath = new StringBuilder();
            ldappath.Append(_ldapIdentity);

            if (userName != null && userName.Length > 0)
            {
                ldappath.Append("CN=").Append(userName).Append(",");
            }
            ldappath.Append("CN=Users," + _suffixPath);

            return ldappath.ToString();
        }

        /// <summary>
        /// 取得指定组织单位用户path
        /// </summary>
        /// <param name="userName">登录ID</param>
        /// <param name="organzieName">设置组织单位路径</param>
        /// <returns>域用户路径</returns>
        public string GetUserPath(string userName, string organzieName)
        {
            StringBuilder ldappath = new StringBuilder();
            ldappath.Append(_ldapIdentity);
            ldappath.Append("CN=").Append(userName).Append(",").Append(SplitOrganizeNameToDN(organzieName));

            return ldappath.ToString();
        }

        /// <summary>
        /// 根据组织单位路径形式“MIS1/MIS11/MIS111”返回域识别名形式“OU=MIS111,OU=MIS11,OU=MIS1,{域名}”
        /// </summary>
        /// <param name="organizeName">组织单位</param>
        /// <returns>“OU=MIS111,OU=MIS11,OU=MIS1,{域名}”，如organizeName=Users，放回CN=Users,{域名}</returns>
        public string SplitOrganizeNameToDN(string organizeName)
        {
            StringBuilder ldappath = new StringBuilder();
            string[] os;

            // An empty name or "Users" maps to the CN=Users container rather than an OU.
            if (string.IsNullOrEmpty(organizeName) || organizeName.Equals(@"Users"))
            {
                // The comparison is case-sensitive, so "users" becomes OU=users rather than the
                // container.
                ldappath.Append(@"CN=Users," + _suffixPath);
                return ldappath.ToString();
            }
            // After the early return above, this condition always holds.
            if (organizeName != null && organizeName.Length > 0)
            {
                // Both / and \ separate levels, and the segments are reversed because a DN lists
                // the innermost unit first: "A/B/C" gives "OU=C,OU=B,OU=A".
                os = organizeName.Split(new char[] { '/', '\\' });
                for (int i = os.Length - 1; i >= 0; i--)
                {
                    // Segments are used as they stand, so "A//B" produces an empty segment and a
                    // bare "OU=" in the DN.
                    string str = os[i];
                    if (ldappath.Length > 0)
                    {
                        ldappath.Append(",");
                    }
                    ldappath.Append("OU=").Append(str);
                }
            }

            // A non-empty name always yields at least one OU part here, so the comma before the
            // domain suffix is always added.
            if (ldappath.Length > 0)
                ldappath.Append(",");

            return ldappath.Append(_suffixPath).ToString();
        }

        /// <summary>
        /// 取得域名路径
        /// </summary>
        /// <returns></returns>
        public string GetDomainPath()
        {
            // Returns the entry's Path for the identity plus suffix; the entry is disposed right
            // after.
            using (DirectoryEntry de = new DirectoryEntry(_ldapIdentity + _suffixPath, adminUser, adminPwd))
            {
                return de.Path;//此时的绝对路径
            }
        }

        /// <summary>
        /// 转义LDAP查询条件中的特殊字符
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // null and "" are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder escaped = new StringBuilder();
            // Each special character becomes a backslash and two hex digits, so "x(1)" becomes
            // "x\281\29"; every other character is copied as is.
            foreach (char c in value)
            {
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

        #endregion

        #region 属性

        /// <summary>
        /// All six fields are set once in the constructor and only read afterwards.
        /// </summary>
        private string _domain;
        private string _domainIp;
        /// <summary>
        /// adminUser and adminPwd are used for every bind in this class, so every change runs with
        /// this account's rights.
        /// </summary>
        private string adminUser;
        private string adminPwd;
        /// <summary>
        /// _ldapIdentity is the prefix of every LDAP path built here, and _suffixPath ends every
        /// DN.
        /// </summary>
        private string _ldapIdentity;
        private string _suffixPath;
        #endregion
    }
}
