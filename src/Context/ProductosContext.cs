/*
 * Reads the product list through sp_obtiene_productos and returns each row as an id, a name and an
 * active flag. The constructor stores the connection string. Each call opens and disposes its own
 * connection, and errors go to the shared Log at level 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;
using Api.Models.Productos;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    public class ProductosContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public ProductosContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection that the caller's using block disposes.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Takes no input; products come back in reader order, active and inactive alike, with no
        /// filtering here.
        /// </summary>
        public List<Productos> ObtieneProductos()
        {
            var productos = new List<Productos>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_productos";
                    command.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null or non-numeric id_productos makes int.Parse throw and ends
                            // the read. Activo is true only for the exact text "1", so "0", NULL
                            // or "True" all give false.
                            productos.Add(new Productos
                            {
                                IdProductos = int.Parse(reader["id_productos"].ToString()),
                                Nombre = reader["nombre"].ToString(),
                                Activo = reader["activo"].ToString().Equals("1")
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so callers never get an empty or partial list
                    // in place of a failure.
                    log.RegistraLog("ProductosContext-ObtieneProductos, Error: " + ex.Message, 3);
                    throw;
                }
                // No rows from the procedure give an empty list.
                return productos;
            }
        }
    }
}
