using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    /// <summary>
    /// Data access for the report pages, on the connection string named POSMySQL in web.config.
    /// </summary>
    public class CDBUtil
    {
        /// <summary>
        /// Opens a new connection. The caller closes it.
        /// </summary>
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            con.Open();
            return con;
        }

        /// <summary>
        /// Runs the query on the given open connection and returns its rows.
        /// </summary>
        public DataTable List(string sql, MySqlConnection con)
        {
            DataTable dt = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, con))
            {
                adapter.Fill(dt);
            }
            return dt;
        }
    }
}
