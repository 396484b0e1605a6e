/*
 * Reads referred candidates through one stored procedure, filtered by the report object's two
 * dates and its IdSucursales value, and records new ones through another. Reader columns are
 * mapped to Referidos properties by name. The objects that are read back carry an id and a capture
 * date but no Capturista, which is only written on insert. Each call uses its own command and
 * connection, so the two methods share only the connection string and the log.
 */
using Api.Models.Referidos;
using Microsoft.AspNetCore.Http;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    /// <summary>
    /// Data access for referred candidates, with the same open-per-call, log-and-rethrow pattern as
    /// the positions context.
    /// </summary>
    public class ReferidosContext
    {
        /// <summary>
        /// Read by GetConnection on every call, so a new value applies to later calls.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// One log per context instance; each catch block writes to it at level 3 with a
        /// ClassName-MethodName prefix.
        /// </summary>
        public Api.Models.Log.Log log = new Models.Log.Log();

        public ReferidosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            // The connection is returned unopened; callers open it inside their using block, which
            // closes it on both success and rethrow.
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// An empty list means no matches; a failure is logged and rethrown.
        /// </summary>
        public List<Api.Models.Referidos.Referidos> ObtieneReferidos(Models.Referidos.ReporteReferidos reporteReferidos)
        {
            List<Models.Referidos.Referidos> referidos = new List<Models.Referidos.Referidos>();
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand _cmdSql = new MySqlCommand();
                try
                {
                    cn.Open();
                    _cmdSql.Connection = cn;
                    _cmdSql.CommandText = "sp_obtiene_referidos";
                    _cmdSql.CommandType = CommandType.StoredProcedure;
                    // Both dates and the branch value are passed as given with no check here, so
                    // their order and format are left to the procedure; AddWithValue infers each
                    // parameter's type from the value it receives.
                    _cmdSql.Parameters.AddWithValue("@p_fecha_inicio", reporteReferidos.FechaInicio);
                    _cmdSql.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_fecha_fin", reporteReferidos.FechaFin);
                    _cmdSql.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_id_sucursales", reporteReferidos.IdSucursales);
                    _cmdSql.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = _cmdSql.ExecuteReader())
                    {
                        // Text columns go through ToString, so a null name or phone becomes an
                        // empty string, while a null id_referidos makes int.Parse throw; that
                        // exception is logged and rethrown, and the rows already read are
                        // discarded.
                        while (dr.Read())
                        {
                            // fecha_captura is kept as the text ToString produces, so its format
                            // follows the column's value type and the current culture rather than
                            // a fixed pattern.
                            referidos.Add(new Models.Referidos.Referidos
                            {
                                IdReferidos = int.Parse(dr["id_referidos"].ToString()),
                                Nombres = dr["nombres"].ToString(),
                                ApellidoPaterno = dr["apellido_paterno"].ToString(),
                                ApellidoMaterno = dr["apellido_materno"].ToString(),
                                Celular = dr["celular"].ToString(),
                                FechaCaptura = dr["fecha_captura"].ToString()
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("ReferidosContext-ObtieneReferidos, Error: " + e.Message, 3);
                    throw;
                }
                // Reached only when the reader finished without error; zero matches return an
                // empty list.
                return referidos;
            }
        }

        public void InsertaReferidos(Models.Referidos.Referidos referidos)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand _cmdSql = new MySqlCommand();
                try
                {
                    cn.Open();
                    _cmdSql.Connection = cn;
                    _cmdSql.CommandText = "sp_inserta_referidos";
                    _cmdSql.CommandType = CommandType.StoredProcedure;
                    // Five values are sent; the id and the capture date are not sent from here.
                    _cmdSql.Parameters.AddWithValue("@p_nombres", referidos.Nombres);
                    _cmdSql.Parameters["@p_nombres"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_apellido_paterno", referidos.ApellidoPaterno);
                    _cmdSql.Parameters["@p_apellido_paterno"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_apellido_materno", referidos.ApellidoMaterno);
                    _cmdSql.Parameters["@p_apellido_materno"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_celular", referidos.Celular);
                    _cmdSql.Parameters["@p_celular"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_capturista", referidos.Capturista);
                    _cmdSql.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    _cmdSql.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("ReferidosContext-InsertaReferidos, Error: " + e.Message, 3);
                    // The bare throw passes the original exception and stack trace to the caller
                    // after the log entry is written.
                    throw;
                }
            }
        }
    }
}
