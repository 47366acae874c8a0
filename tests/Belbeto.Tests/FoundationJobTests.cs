/*
 * Checks the framework layer against the live database and in memory. The portal title stored as
 * XML in PORTALCONFIG is compared with AppConfig and with the login page, and an exception logged
 * through LogHelper must appear in PortalLog. Compression, DES, MD5 and XML/JSON serialization are
 * checked by round trips, and PortalParam by saving, reading and deleting. Database checks go
 * through PortalDb.Scalar, which binds every @p parameter as a string, so GUID ids are passed as
 * upper-cased text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Belbeto.Configuration;
using Belbeto.Framework;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>Jobs J01, J03, J04 and J05, on the MariaDB database and host that test.sh started.</summary>
    public class FoundationJobTests
    {
        [Fact]
        public void J01_HomePageShowsPortalTitleReadFromPortalConfig()
        {
            // The config row holds an XML document, and its root's PortalTitle element is the
            // expected title.
            string xml = Convert.ToString(PortalDb.Scalar("SELECT EXPRESSION FROM PORTALCONFIG WHERE CONFIGID=@p0", "A6E28266-082B-40E8-9A8F-01FAE1060F6A"));
            string title = XDocument.Parse(xml).Root.Element("PortalTitle").Value;

            Assert.Equal(title, AppConfig.Instance.PortalTitle);
            // Before sign-in the start page is the login page, which shows the title too.
            using (var anonymous = new System.Net.Http.HttpClient())
            {
                string html = System.Text.Encoding.UTF8.GetString(anonymous.GetByteArrayAsync(PortalDb.BaseUrl).Result);
                Assert.Contains("<h1 id=\"portalTitle\">" + title + "</h1>", html);
            }
        }

        [Fact]
        public void J03_LoggedErrorLandsAsPortalLogRow()
        {
            // A fresh GUID in the message lets the LIKE query pick out exactly the row this call
            // wrote.
            string marker = Guid.NewGuid().ToString();
            LogHelper.HandleException(new InvalidOperationException(marker));

            // Convert.ToString turns a null scalar from a missing row into an empty string, so the
            // assert then fails on the value rather than throwing.
            Assert.Equal("PortalException", Convert.ToString(PortalDb.Scalar("SELECT LogCategory FROM PortalLog WHERE LogMessage LIKE @p0", "%" + marker + "%")));
        }

        [Fact]
        public void J04_CompressionRoundTrips()
        {
            // Fifty repetitions of one phrase make the input highly repetitive, so Deflate plus
            // Base64 must still come out shorter than the source.
            string text = string.Concat(Enumerable.Repeat("门户视图状态 view state ", 50));
            string packed = CompressHelper.CompressToBase64(text, CompressAlgorithm.Deflate);

            Assert.True(packed.Length < text.Length);
            Assert.Equal(text, CompressHelper.DeCompressFromBase64(packed, CompressAlgorithm.Deflate));
        }

        [Fact]
        public void J04_CryptoAndSerialisationRoundTrip()
        {
            var des = new SymmetricHelper(EncryptAlgorithm.Des);
            // Encrypt and Decrypt take the key string on each call, so the same key must be passed
            // to both.
            string secret = des.Encrypt("数据连接密码", "YOUR_DES_KEY");
            Assert.NotEqual("数据连接密码", secret);
            Assert.Equal("数据连接密码", des.Decrypt(secret, "YOUR_DES_KEY"));
            // Expects the MD5 digest of "abc" written as upper-case hex.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5Helper.EnCodeMD5("abc"));

            var kv = new KeyValues { Key = "k", Values = new List<string> { "a", "b" } };
            // Serializes to XML and reads the result back by type; Values is then compared element
            // by element.
            var fromXml = (KeyValues)SerializeObjectWrapper.DesializeFromXml(SerializeObjectWrapper.SerializeToXml(kv, typeof(KeyValues)), typeof(KeyValues));
            Assert.Equal(kv.Values, fromXml.Values);
            var fromJson = SerializeObjectWrapper.DesializeFromJson<KeyValues>(SerializeObjectWrapper.SerializeToJSON(kv));
            Assert.Equal("k", fromJson.Key);
        }

        [Fact]
        public void J05_PortalParamIsSavedReadAndDeleted()
        {
            // Module scope with a random module id, and a GUID in the name so repeated runs do not
            // clash with the duplicate-name rule.
            var param = new PortalParam { Name = "测试参数-" + Guid.NewGuid(), Scope = ConfigScope.Module, ModuleId = Guid.NewGuid() };
            param.Items.Add(new PortalParam.Item { Value = "2", Text = "二", Sort = 2 });
            param.Items.Add(new PortalParam.Item { Value = "1", Text = "一", Sort = 1 });
            // Flag Failure marks this item disabled; Read leaves it out, as the item check below
            // shows.
            param.Items.Add(new PortalParam.Item { Value = "0", Text = "停用", Sort = 0, Flag = PortalDataFlag.Failure });
            param.Save();

            // Looked up by name in a new object, so Id, ModuleId and Scope must come back from
            // storage.
            var read = new PortalParam(param.Name);
            read.Read();
            Assert.Equal(param.Id, read.Id);
            Assert.Equal(param.ModuleId, read.ModuleId);
            Assert.Equal(ConfigScope.Module, read.Scope);
            // Only the two active items come back, ordered by Sort (1 then 2) even though they
            // were added 2 then 1.
            Assert.Equal(new[] { "一", "二" }, read.Items.Select(i => i.Text));
            // Saved again as read (active items only), the disabled item stays stored.
            read.Save();
            // Three rows remain: the two active items plus the disabled one that the read object
            // never held.
            Assert.Equal(3, Convert.ToInt32(PortalDb.Scalar("SELECT COUNT(*) FROM PortalParamItem WHERE ParamId=@p0", param.Id.ToString().ToUpper())));

            read.Delete();
            // Read by id after Delete yields no items, and no item rows remain in the table.
            var gone = new PortalParam(param.Id);
            gone.Read();
            Assert.Empty(gone.Items);
            Assert.Equal(0, Convert.ToInt32(PortalDb.Scalar("SELECT COUNT(*) FROM PortalParamItem WHERE ParamId=@p0", param.Id.ToString().ToUpper())));
        }

        [Fact]
        public void J05_SavingADuplicateNameIsRefusedBeforeAnyWrite()
        {
            // The first parameter is saved with no items.
            var first = new PortalParam { Name = "重名-" + Guid.NewGuid() };
            first.Save();
            var second = new PortalParam { Name = first.Name };
            second.Items.Add(new PortalParam.Item { Value = "x", Text = "x" });
            try
            {
                // Save must throw on the taken name, and the count below shows that no PortalParam
                // row was written under the second object's id.
                Assert.ThrowsAny<Exception>(() => second.Save());
                Assert.Equal(0, Convert.ToInt32(PortalDb.Scalar("SELECT COUNT(*) FROM PortalParam WHERE ParamId=@p0", second.Id.ToString().ToUpper())));
            }
            finally
            {
                // Deletes in finally so that a failed assert does not leave the name taken for
                // later runs.
                first.Delete();
            }
        }
    }
}
