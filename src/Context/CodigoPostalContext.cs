/*
 * Looks up the colonias that share a postal code by calling sp_busca_por_cp. The constructor
 * stores the connection string, and each call builds, opens and disposes its own connection. No
 * state but that string and the Log instance is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.CodigoPostal;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class CodigoPostalContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public CodigoPostalContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection; the caller disposes it through its using block.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Returns one entry per colonia for the given CP, each with its estado and municipio; only
        /// those three fields are filled. On error it logs and rethrows.
        /// </summary>
        public List<CodigoPostal> ObtieneCodigosPostales(CodigoPostal codigoPostal)
        {
            var cps = new List<CodigoPostal>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_busca_por_cp";
                    command.CommandType = CommandType.StoredProcedure;
                    // Only the CP property of the argument is read; a null argument throws here
                    // and goes to the catch.
                    command.Parameters.AddWithValue("@p_cp", codigoPostal.CP);
                    command.Parameters["@p_cp"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by name, and a NULL value becomes an empty string
                            // through ToString.
                            cps.Add(new CodigoPostal
                            {
                                Colonia = reader["colonia"].ToString(),
                                Estado = reader["estado"].ToString(),
                                Municipio = reader["municipio"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CodigoPostalContext-ObtieneCodigosPostales, Error: " + ex.Message, 3);
                    throw;
                }
                // When the procedure yields no rows, this list is returned empty rather than
                // raising an error.
                return cps;
            }
        }
    }
}
