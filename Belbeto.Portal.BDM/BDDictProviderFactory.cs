/*
 * Chooses the BDDictProvider implementation that matches a database's SQL type. With a connection
 * name, it looks up that data connection and builds its database. With an empty or null name, it
 * falls back to the portal database and the configured dialect. A SQL type other than MsSql,
 * Oracle or MySql leaves the result null.
 */
using Belbeto.SqlDialect;

    public class BDDictProviderFactory
    {
        public static Belbeto.Portal.BDM.BDDictProvider CreateProvider(string dataConName)
        {
            Belbeto.Portal.BDM.BDDictProvider provider = null;
            if (!string.IsNullOrEmpty(dataConName))
            {
                var datacon = Belbeto.Portal.BDM.BDDataConFactory.GetDataCon(dataConName);
                // Each provider receives the Database it will query; the SqlType check only
                // decides which catalog queries run against it.
                var db = datacon.CreateDatabase();
                if (datacon.SqlType == SqlType.MsSql)
                {
                    provider = new Belbeto.Portal.BDM.SqlDictProvider(db);
                }
                else if (datacon.SqlType == SqlType.Oracle)
                {
                    provider = new OracleDictProvider(db);
                }
                else if (datacon.SqlType == SqlType.MySql)
                {
                    provider = new Belbeto.Portal.BDM.MySqlDictProvider(db);
                }
            }
            else
            {

                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MsSql)
                {
                    provider = new Belbeto.Portal.BDM.SqlDictProvider(AppConfig.PortalDataBase);
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
                {
                    provider = new OracleDictProvider(AppConfig.PortalDataBase);
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    provider = new Belbeto.Portal.BDM.MySqlDictProvider(AppConfig.PortalDataBase);
                }
            }
            return provider;

        }
    }
