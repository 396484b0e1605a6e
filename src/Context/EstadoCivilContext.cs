/*
 * Reads the civil-status catalogue through sp_obtiene_estado_civil and returns it as id and name
 * pairs. The constructor stores the connection string. Each call opens and disposes its own
 * connection, and failures go to the shared Log at level 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.CodigoPostal;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class EstadoCivilContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public EstadoCivilContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection per call, disposed by the caller's using block.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Takes no input, so the result depends only on what the procedure returns, kept in the
        /// order the reader yields the rows.
        /// </summary>
        public List<EstadoCivil> ObtieneEstadoCivil()
        {
            var estadosCivil = new List<EstadoCivil>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_estado_civil";
                    command.CommandType = CommandType.StoredProcedure;
                    // Columns are read by name, so a missing id_estado_civil or nombre column
                    // throws and is handled by the catch below.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // int.Parse throws on a null or non-numeric id, which stops the read.
                            estadosCivil.Add(new EstadoCivil
                            {
                                Id = int.Parse(reader["id_estado_civil"].ToString()),
                                Nombre = reader["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so callers never get an empty or partial list
                    // in place of a failure.
                    log.RegistraLog("EstadoCivilContext-ObtieneEstadoCivil, Error: " + ex.Message, 3);
                    throw;
                }
                // When the procedure yields no rows, the list is returned empty.
                return estadosCivil;
            }
        }
    }
}
