/*
 * Reads the job-activity catalogue from MySQL by calling the stored procedure
 * sp_obtiene_actividades_laborales and turning each returned row into an ActividadLaboral with its
 * id and name. The class holds only a connection string and a Log. Each call opens a fresh
 * connection, and any failure is logged at level 3 and then rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using Api.Models.ActividadLaboral;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class ActividadLaboralContext
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Each instance gets its own Log, which is used only in the catch block to record failures
        /// before rethrowing.
        /// </summary>
        public Log log = new Log();

        public ActividadLaboralContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The connection is returned unopened; the caller's using block disposes it, which closes
        /// it even when an exception escapes.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Errors are logged and rethrown, so callers get either every row or the exception.
        /// </summary>
        public List<ActividadLaboral> ObtieneActividadesLaborales()
        {
            List<ActividadLaboral> actividades = new List<ActividadLaboral>();

            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand command = new MySqlCommand();
                try
                {
                    connection.Open();

                    command.Connection = connection;
                    // Because CommandType is StoredProcedure, CommandText holds the procedure
                    // name, not SQL text.
                    command.CommandText = "sp_obtiene_actividades_laborales";
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The id goes through its string form into int.Parse, so "7" becomes
                            // 7; an empty or non-numeric value throws FormatException, which the
                            // catch logs and rethrows.
                            actividades.Add(new ActividadLaboral
                            {
                                IdActividadLaboral = int.Parse(reader["id_actividad_laboral"].ToString()),
                                Nombre = reader["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("ActividadLaboralContext-ObtieneActividadesLaborales, Error: " + ex.Message, 3);
                    // A bare throw keeps the original stack trace, unlike throw ex.
                    throw;
                }

                // Reached only when the read succeeded.
                return actividades;

            }
        }
    }
}
