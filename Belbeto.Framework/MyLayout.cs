/*
 * Extends the log4net pattern layout so that %property{Name} writes the public property Name of
 * the logged message object, such as a PortalLog, instead of an event property.
 */
using log4net.Core;
using log4net.Layout;
using log4net.Layout.Pattern;
using log4net.Util;
using System;
using System.IO;
using System.Reflection;

namespace Belbeto.Framework
{
    internal class MyLayout : PatternLayout
    {
        public MyLayout()
        {
            // Registering under the name property replaces the built-in converter of that name for
            // this layout.
            AddConverter("property", typeof(MyMessagePatternConverter));
        }
    }

    internal class MyMessagePatternConverter : PatternLayoutConverter
    {
        protected override void Convert(System.IO.TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {
            if (Option != null)
            {
                WriteObject(writer, loggingEvent.Repository, LookupProperty(Option, loggingEvent));
            }
            else
            {
                // With no option, every event property is written as a dictionary.
                WriteDictionary(writer, loggingEvent.Repository, loggingEvent.GetProperties());
            }
        }

        private object LookupProperty(string property, LoggingEvent loggingEvent)
        {
            object propertyValue = string.Empty;
            // Uses reflection on the runtime type; an unknown property name writes an empty string
            // instead of failing.
            PropertyInfo propertyInfo = loggingEvent.MessageObject.GetType().GetProperty(property);
            if (propertyInfo != null)
                propertyValue = propertyInfo.GetValue(loggingEvent.MessageObject, null);
            return propertyValue;
        }
    }
}
