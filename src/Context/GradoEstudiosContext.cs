/*
 * Reads the catalogue of grado de estudios through sp_obtiene_grado_estudios and returns each row
 * as an id and a name. The connection string is stored by the constructor. Each call opens and
 * disposes its own connection, and failures are written to the shared Log at level 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.CodigoPostal;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class GradoEstudiosContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public GradoEstudiosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection; the caller's using block disposes it.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Takes no input; rows are kept in the order the reader returns them.
        /// </summary>
        public List<GradoEstudios> ObtieneGradoEstudios()
        {
            var gradoEstudios = new List<GradoEstudios>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_grado_estudios";
                    command.CommandType = CommandType.StoredProcedure;
                    // Columns are read by name, so a missing id_grado_estudios or nombre column
                    // throws into the catch below.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null or non-numeric id_grado_estudios throws here and ends the
                            // loop.
                            gradoEstudios.Add(new GradoEstudios
                            {
                                Id = int.Parse(reader["id_grado_estudios"].ToString()),
                                Nombre = reader["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so callers never get an empty or partial list
                    // in place of a failure.
                    log.RegistraLog("GradoEstudiosContext-ObtieneGradoEstudios, Error: " + ex.Message, 3);
                    throw;
                }
                // An empty list comes back when the procedure yields no rows.
                return gradoEstudios;
            }
        }
    }
}
