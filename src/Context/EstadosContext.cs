/*
 * Reads the catalogue of estados through sp_obtiene_estados and returns each row as an id and a
 * name. The connection string comes from the constructor. Every call opens a fresh connection,
 * disposes it when done, and sends any error to the shared Log at level 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Estados;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class EstadosContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public EstadosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection; its disposal belongs to the caller's using block.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Takes no input; rows are added in the order the reader returns them.
        /// </summary>
        public List<Estados> ObtieneEstados()
        {
            var estados = new List<Estados>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_estados";
                    command.CommandType = CommandType.StoredProcedure;
                    // Columns are read by name, so a missing id_estados or nombre column throws
                    // into the catch below.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null or non-numeric id_estados throws here and ends the loop.
                            estados.Add(new Estados
                            {
                                IdEstados = int.Parse(reader["id_estados"].ToString()),
                                Nombre = reader["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so callers never get an empty or partial list
                    // in place of a failure.
                    log.RegistraLog("EstadosContext-ObtieneEstados, Error: " + ex.Message, 3);
                    throw;
                }
                // No rows from the procedure give an empty list, not an error.
                return estados;
            }
        }
    }
}
