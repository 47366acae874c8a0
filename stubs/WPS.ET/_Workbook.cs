// Stand-in for the WPS Spreadsheets (ET) interop assembly (not served by any registry): the workbook
// interface that 001 ExcelHelper's WPS export branch names as the result of ExcelHtmlConverter.Parse.
namespace ET
{
    /// <summary>
    /// WPS 表格的工作簿
    /// </summary>
    public interface _Workbook
    {
    }
}
