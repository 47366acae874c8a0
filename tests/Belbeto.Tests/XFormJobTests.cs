/*
 * Fetches the XForm page through PortalDb.Get and checks the returned HTML by substring. With a
 * form id, field values, a selected list option and detail-grid rows must appear. In design mode,
 * designer markup must appear and the sample form's data must not.
 */
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J06: the XForm page renders the sample form from its XML definition.</summary>
    public class XFormJobTests
    {
        [Fact]
        public void J06_DataModeBindsFieldsListsAndTheDetailGrid()
        {
            string html = PortalDb.Get("XForm.aspx?id=6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001");

            Assert.Contains("value=\"上海出差\"", html);
            Assert.Contains("<option selected=\"selected\" value=\"TRAVEL\">差旅</option>", html);
            // The text must be absent from the whole page, so no list entry with it was bound.
            Assert.DoesNotContain("停用类别", html);
            Assert.Contains("value=\"机票\"", html);
            Assert.Contains("deletevalue=\"6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0012\"", html);
            // The detail grid is padded to three rows.
            Assert.Equal(3, html.Split(new[] { "datafield=\"DeleteField\"" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void J06_DesignModeShowsTheDesignerWithoutData()
        {
            string html = PortalDb.Get("XForm.aspx?mode=design");

            Assert.Contains("class=\"cfd_newtablenewtable\"", html);
            Assert.Contains("onmousedown=\"ControlAttribute(this,&#39;XFormDropdownList&#39;);\"", html);
            Assert.DoesNotContain("上海出差", html);
        }
    }
}
