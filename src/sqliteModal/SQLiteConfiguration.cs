using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace QuranApp.sqliteModal
{
    /// <summary>
    /// Registers the SQLite provider factories for the context in code, so App.config needs no
    /// system.data section; the provider services are registered in App.config's entityFramework section.
    /// EF finds this class in the context's assembly.
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
        }
    }
}
