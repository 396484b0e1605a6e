/*
 * Lists, adds and renames branches through three MySQL stored procedures. The read maps each row's
 * id_sucursales and nombre_sucursal onto a Sucursales model; the writes bind model fields as input
 * parameters and run the procedure without reading a result. The methods share only
 * ConnectionString and the log field, so no call depends on an earlier one.
 */
using Api.Models.Log;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    /// <summary>
    /// Data access for branches. It follows the same rule as the other contexts: one connection per
    /// call, errors logged and rethrown.
    /// </summary>
    public class SucursalesContext
    {
        /// <summary>
        /// GetConnection reads this on every call, so a change applies only to later calls.
        /// </summary>
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public SucursalesContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, closed connection; the caller opens it and its using block disposes it.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Returns every branch. An error, such as a failed parse, is logged and rethrown.
        /// </summary>
        public List<Api.Models.Sucursales.Sucursales> ObtieneSucursales()
        {
            // Starts empty, so when there are no branches the result is an empty list.
            List<Api.Models.Sucursales.Sucursales> sucursales = new List<Api.Models.Sucursales.Sucursales>();
            // Created outside the try, so a failure building the connection is not logged; errors
            // from Open onward are.
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_obtiene_sucursales";
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // A NULL id_sucursales has empty text and fails int.Parse, which sends
                            // the call to the catch; a NULL nombre_sucursal becomes an empty
                            // string.
                            sucursales.Add(new Api.Models.Sucursales.Sucursales()
                            {
                                IdSucursales = int.Parse(dr["id_sucursales"].ToString()),
                                NombreSucursal = dr["nombre_sucursal"].ToString()
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("SucursalesContext-ObtieneSucursales, Error: " + e.Message, 3);
                    throw;
                }
                return sucursales;
            }
        }

        /// <summary>
        /// Sends only the name and returns nothing, so the caller does not learn the new branch's
        /// id from this call.
        /// </summary>
        public void InsertaSucursal(Api.Models.Sucursales.Sucursales sucursal)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_inserta_sucursales";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_nombre_sucursal", sucursal.NombreSucursal);
                    cmd.Parameters["@p_nombre_sucursal"].Direction = ParameterDirection.Input;
                    // The affected-row count is discarded.
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("SucursalesContext-InsertaSucursal, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        /// <summary>
        /// The branch is chosen by IdSucursales and only its name is replaced. An id that matches
        /// no row raises nothing from this code, since the count from ExecuteNonQuery is ignored.
        /// </summary>
        public void ActualizaSucursal(Api.Models.Sucursales.Sucursales sucursal)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_actualiza_sucursal";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", sucursal.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre_sucursal", sucursal.NombreSucursal);
                    cmd.Parameters["@p_nombre_sucursal"].Direction = ParameterDirection.Input;
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("SucursalesContext-ActualizaSucursal, Error: " + e.Message, 3);
                    throw;
                }
            }
        }
    }
}
