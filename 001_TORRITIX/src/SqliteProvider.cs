/*
 * Stores each dataset as a SQLite file in DataDirectory, and creates that directory when it is
 * missing.
 */
using System.IO;

namespace TORRITIX
{
    public class SqliteProvider : DatabaseProvider
    {
        public override string ConnectionString(string datasetname)
        {
            // The dataset "orders" becomes "URI=file:<DataDirectory>/orders.db".
            return string.Format("URI=file:{0}.db", Path.Combine(DataDirectory, datasetname));
        }

        public override bool DbCheckExist()
        {
            return Directory.Exists(DataDirectory);
        }

        public override bool DbCreate()
        {
            Directory.CreateDirectory(DataDirectory);
            return true;
        }
    }
}
