/*
 * Lists the screens stored in MySQL by calling sp_obtiene_vistas and mapping each row's id_vista
 * and nombre_vista onto a Vistas model. It builds a fresh connection per call from
 * ConnectionString and keeps no other state besides the log field.
 */
using Api.Models.Vistas;
using Api.Models.Log;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    /// <summary>
    /// Holds only a connection string and a logger; each call builds its own connection, so one
    /// instance can serve repeated calls.
    /// </summary>
    public class VistasContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public VistasContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Lists every screen. An error is logged and rethrown.
        /// </summary>
        public List<Vistas> ObtieneVistas()
        {
            List<Vistas> vistas = new List<Vistas>();
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_obtiene_vistas";
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // A NULL id_vista fails int.Parse and ends the read through the catch;
                            // a NULL nombre_vista becomes an empty string.
                            vistas.Add(new Vistas()
                            {
                                IdVista = int.Parse(dr["id_vista"].ToString()),
                                NombreVista = dr["nombre_vista"].ToString()
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("VistasContext-ObtieneVistas, Error: " + e.Message, 3);
                    throw;
                }
                return vistas;
            }
        }
    }
}
