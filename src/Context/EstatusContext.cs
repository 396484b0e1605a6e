/*
 * Reads the list of estatus values through sp_obtiene_estatus and returns each row as an id and a
 * name. The constructor stores the connection string. Each call opens and disposes its own
 * connection, and errors go to the shared Log at level 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Estatus;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class EstatusContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public EstatusContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection that the caller disposes through using.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Takes no input; the result keeps the order in which the reader returns the rows.
        /// </summary>
        public List<Estatus> ObtieneEstatus()
        {
            var estatusList = new List<Estatus>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_estatus";
                    command.CommandType = CommandType.StoredProcedure;
                    // Columns are read by name; a missing id_estatus or nombre column throws into
                    // the catch below.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null or non-numeric id_estatus throws here and ends the loop.
                            estatusList.Add(new Estatus
                            {
                                IdEstatus = int.Parse(reader["id_estatus"].ToString()),
                                Nombre = reader["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so callers never get an empty or partial list
                    // in place of a failure.
                    log.RegistraLog("EstatusContext-ObtieneEstatus, Error: " + ex.Message, 3);
                    throw;
                }
                // When the procedure yields no rows, an empty list is returned.
                return estatusList;
            }
        }
    }
}
