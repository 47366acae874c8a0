using System;
using System.Web;
using System.Text;
using System.Collections.Generic;

namespace Belbeto.WebDavStorage
{
    public class DavOptions : DavMethodBase
    {
        public override int ProcessRequest()
        {
            StringBuilder builder = new StringBuilder();
            foreach (string name in Enum.GetNames(typeof(HttpMethods)))
            {
                builder.Append(name.ToUpper() + ", ");
            }
            //将末尾的","移除
            if (builder.Length > 2) { builder.Remove(builder.Length - 2, 2); }

            string support = builder.ToString();

            HttpContext.Response.AppendHeader("DAV", "1"); //"1" denotes class 1 compliance
            HttpContext.Response.AppendHeader("Public", support); //Denotes supported requests for Office 2000
            HttpContext.Response.AppendHeader("Allow", support);  //Denotes supported requests for Office XP and perhaps later versions
            HttpContext.Response.AppendHeader("Accept-Ranges", "bytes");

            return 200;

        }
    }
}
