using System;
using System.Collections.Generic;
using Api.Models.Bancos;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    /// <summary>
    /// Reads the bank catalogue. It has the same connection handling and error rethrowing as the
    /// job-activity context.
    /// </summary>
    public class BancosContext
    {
        public string ConnectionString { get; set; }

        public Log log = new Log();

        public BancosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Any error is written to the level-3 log and rethrown.
        /// </summary>
        public List<Bancos> ObtieneBancos()
        {
            List<Bancos> bancos = new List<Bancos>();

            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand command = new MySqlCommand();
                try
                {
                    connection.Open();

                    command.Connection = connection;
                    // Stored procedure called with no parameters.
                    command.CommandText = "sp_obtiene_bancos";
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            bancos.Add(new Bancos
                            {
                                IdBancos = int.Parse(reader["id_bancos"].ToString()),
                                Nombre = reader["nombre"].ToString(),
                                RazonSocial = reader["razon_social"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("BancosContext-ObtieneBancos, Error: " + ex.Message, 3);
                    throw;
                }

                // Reached only when the read succeeded, so an empty list means no banks.
                return bancos;

            }
        }
    }
}
