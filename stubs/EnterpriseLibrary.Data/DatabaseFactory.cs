// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory (not served by any registry):
// builds a Database from a named connection string and its providerName; the default name is read from
// the dataConfiguration section's defaultDatabase attribute.
using System;
using System.Configuration;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        // The configuration is read once, by the type initializer: reading it from several threads at
        // once is not safe on every runtime.
        private static readonly DatabaseSettings Settings = ConfigurationManager.GetSection(DatabaseSettings.SectionName) as DatabaseSettings;
        private static readonly ConnectionStringSettingsCollection ConnectionStrings = ConfigurationManager.ConnectionStrings;

        public static Database CreateDatabase()
        {
            if (Settings == null || string.IsNullOrEmpty(Settings.DefaultDatabase))
                throw new ConfigurationErrorsException("The dataConfiguration section with a defaultDatabase is missing.");
            return CreateDatabase(Settings.DefaultDatabase);
        }

        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings connection = ConnectionStrings[name];
            if (connection == null)
                throw new ConfigurationErrorsException("No connection string named '" + name + "'.");
            switch (connection.ProviderName)
            {
                case "System.Data.SqlClient":
                    return new Sql.SqlDatabase(connection.ConnectionString);
                case "System.Data.OracleClient":
                    return new Oracle.OracleDatabase(connection.ConnectionString);
                default:
                    return new GenericDatabase(connection.ConnectionString, DbProviderFactories.GetFactory(connection.ProviderName));
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Configuration
{
    /// <summary>The dataConfiguration section: the name of the default connection string.</summary>
    public class DatabaseSettings : ConfigurationSection
    {
        public const string SectionName = "dataConfiguration";

        [ConfigurationProperty("defaultDatabase", IsRequired = false)]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
            set { this["defaultDatabase"] = value; }
        }
    }
}
