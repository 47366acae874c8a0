/*
 * Fits CommonExp into the framework converter interface by resolving the expression against a
 * CommonExpContext and returning the result.
 */
using System;
using Belbeto.SOA;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{
    public class ComExpConverter : Belbeto.Framework.IConverter<CommonExp, CommonExpContext, object>
    {
        public object Convert(CommonExp exp, CommonExpContext context)
        {
            return exp.Resolve(context);
        }
    }
}
