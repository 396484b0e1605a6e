/*
 * Wraps three MySQL stored procedures for job positions: one reads rows into Puestos objects, and
 * two send a Puestos object's fields as named input parameters. Each call builds a fresh command
 * on a fresh connection. The methods share only the connection string and the log instance, so
 * they can be called in any order.
 */
using Microsoft.AspNetCore.Http;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    /// <summary>
    /// Data access for job positions. Every method opens its own connection and logs failures
    /// before rethrowing them, so callers can tell a failure from an empty or successful result.
    /// </summary>
    public class PuestosContext
    {
        /// <summary>
        /// Read on every GetConnection call rather than once, so a value changed after construction
        /// applies to all later calls.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// One instance per context, shared by all methods; each catch writes to it at level 3 with
        /// a ClassName-MethodName prefix on the message.
        /// </summary>
        public Api.Models.Log.Log log = new Models.Log.Log();

        public PuestosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            // Returns an unopened connection; the caller opens it, and the caller's using block
            // closes it even when the catch rethrows.
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Rethrows when the procedure fails or a row fails to parse mid-read, so no empty or
        /// partial list stands in for a failure.
        /// </summary>
        public List<Api.Models.Puestos.Puestos> ObtienePuestos(Models.Puestos.Puestos puesto)
        {
            List<Models.Puestos.Puestos> puestos = new List<Models.Puestos.Puestos>();
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand _cmdSql = new MySqlCommand();
                try
                {
                    cn.Open();
                    _cmdSql.Connection = cn;
                    _cmdSql.CommandText = "sp_obtiene_puestos";
                    _cmdSql.CommandType = CommandType.StoredProcedure;
                    _cmdSql.Parameters.AddWithValue("@p_id_puesto", puesto.IdPuesto);
                    _cmdSql.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = _cmdSql.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // A null column arrives as DBNull, whose ToString is empty: for
                            // id_puesto that makes int.Parse throw, which is logged and rethrown,
                            // while activo maps to false because only the exact text "1" counts as
                            // active.
                            puestos.Add(new Models.Puestos.Puestos
                            {
                                IdPuesto = int.Parse(dr["id_puesto"].ToString()),
                                Puesto = dr["puesto"].ToString(),
                                Activo = dr["activo"].ToString().Equals("1")
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-ObtienePuestos, Error: " + e.Message, 3);
                    // A bare throw keeps the original exception and stack trace, so callers see
                    // the driver or parse error itself.
                    throw;
                }
                // Reached only when every row parsed; zero rows give an empty list.
                return puestos;
            }
        }

        public void InsertaPuesto(Models.Puestos.Puestos puesto)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand _cmdSql = new MySqlCommand();
                try
                {
                    cn.Open();
                    _cmdSql.Connection = cn;
                    _cmdSql.CommandText = "sp_inserta_puestos";
                    _cmdSql.CommandType = CommandType.StoredProcedure;
                    // Only the name is sent; IdPuesto and Activo on the object are ignored by this
                    // call.
                    _cmdSql.Parameters.AddWithValue("@p_puesto", puesto.Puesto);
                    _cmdSql.Parameters["@p_puesto"].Direction = ParameterDirection.Input;
                    _cmdSql.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-InsertaPuesto, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        public void ActualizaPuesto(Models.Puestos.Puestos puesto)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand _cmdSql = new MySqlCommand();
                try
                {
                    cn.Open();
                    _cmdSql.Connection = cn;
                    _cmdSql.CommandText = "sp_actualiza_puestos";
                    _cmdSql.CommandType = CommandType.StoredProcedure;
                    _cmdSql.Parameters.AddWithValue("@p_id_puesto", puesto.IdPuesto);
                    _cmdSql.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    _cmdSql.Parameters.AddWithValue("@p_puesto", puesto.Puesto);
                    _cmdSql.Parameters["@p_puesto"].Direction = ParameterDirection.Input;
                    // All three fields are always sent, so a caller renaming a position must pass
                    // its current Activo value or the row takes whatever the object holds.
                    _cmdSql.Parameters.AddWithValue("@p_activo", puesto.Activo);
                    _cmdSql.Parameters["@p_activo"].Direction = ParameterDirection.Input;
                    _cmdSql.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-ActualizaPuesto, Error: " + e.Message, 3);
                    throw;
                }
            }
        }
    }
}
