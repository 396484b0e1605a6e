/*
 * Reads and changes roles and their links to screens in a MySQL database, one stored procedure per
 * method. Every public method follows the same path: take a fresh connection from GetConnection,
 * open it, bind the model's fields as named input parameters, then either read rows into model
 * objects or run the procedure without reading anything back. No connection or command is kept
 * between calls, so the only state the methods share is ConnectionString and the log field. Any
 * failure from Open onward is passed to log.RegistraLog at level 3 and rethrown unchanged, so
 * callers see the original exception.
 */
using Api.Models.Roles;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Api.Models.Log;

namespace Api.Context
{
    public class RolContext
    {
        /// <summary>
        /// GetConnection reads this again on every call, so a change here affects only calls made
        /// after it; nothing holds an open connection.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Failures are written here with level 3 and then rethrown to the caller.
        /// </summary>
        public Log log = new Log();

        /// <summary>
        /// Only stores the string; nothing is opened or checked until a method calls GetConnection.
        /// </summary>
        public RolContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Hands back a new, closed connection each time; every caller opens it inside its own
        /// using block, which disposes it when the method returns or throws.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }
        
        /// <summary>
        /// Returns the screen links stored for roles.IdRol. Any error, including a null argument,
        /// is logged and rethrown.
        /// </summary>
        public List<RolVistas> ObtieneVistasPorRol(Api.Models.Roles.Roles roles)
        {
            // Starts empty, so a role with no linked screens yields an empty list rather than
            // null.
            List<RolVistas> rolVistas = new List<RolVistas>();
            // The connection is created before the try, so an error building it from
            // ConnectionString propagates without being logged; only failures from Open onward
            // reach the catch. The same holds for every method in this class.
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_obtiene_vistas_por_rol";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The name must match the parameter declared by the procedure; AddWithValue
                    // takes the MySQL type from the .NET type of IdRol.
                    cmd.Parameters.AddWithValue("@p_id_rol", roles.IdRol);
                    // Input is already the default direction for a parameter; this class sets it
                    // explicitly on every parameter.
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    // The reader's using ends before the connection's, so the reader is closed
                    // before the connection is disposed.
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // int.Parse on the text form means a NULL id_rol or id_vista throws
                            // FormatException, which ends the loop.
                            rolVistas.Add(new RolVistas()
                            {
                                IdRol = int.Parse(dr["id_rol"].ToString()),
                                IdVista = int.Parse(dr["id_vista"].ToString())
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-ObtieneVistasPorRol, Error: " + e.Message, 3);
                    // A bare throw keeps the original stack trace; any rows gathered before the
                    // failure are discarded.
                    throw;
                }
                // Reached only when nothing was thrown, since the catch always rethrows.
                return rolVistas;
            }
        }

        /// <summary>
        /// Uses the same read pattern as ObtieneVistasPorRol, filtered by rol.IdRol through
        /// sp_obtiene_roles; which ids match, for example what 0 selects, is decided inside the
        /// procedure.
        /// </summary>
        public List<Api.Models.Roles.Roles> ObtieneRoles(Api.Models.Roles.Roles rol)
        {
            List<Api.Models.Roles.Roles> roles = new List<Api.Models.Roles.Roles>();
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_obtiene_roles";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rol.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Activo is true only when the column's text is exactly "1": "1" gives
                            // true, "0" gives false, and NULL, whose text is empty, also gives
                            // false. A NULL rol becomes an empty string, while a NULL id_rol makes
                            // int.Parse throw.
                            roles.Add(new Api.Models.Roles.Roles()
                            {
                                IdRol = int.Parse(dr["id_rol"].ToString()),
                                Rol = dr["rol"].ToString(),
                                Activo = dr["activo"].ToString().Equals("1")
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-ObtieneRoles, Error: " + e.Message, 3);
                    throw;
                }
                return roles;
            }
        }

        /// <summary>
        /// Returns the id the procedure reports for the new role. 0 means no row came back.
        /// </summary>
        public int InsertaRol(Api.Models.Roles.Roles roles)
        {
            int id_rol = 0;
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_inserta_rol";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Only the name is sent; the new id comes back as a result row, not through an
                    // output parameter.
                    cmd.Parameters.AddWithValue("@p_rol", roles.Rol);
                    cmd.Parameters["@p_rol"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Each returned row overwrites id_rol, so if the procedure sends
                            // several rows, the last one's value is returned.
                            id_rol = int.Parse(dr["id_rol"].ToString());
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-InsertaRol, Error: " + e.Message, 3);
                    throw;
                }
                return id_rol;
            }
        }

        /// <summary>
        /// Links one screen to one role. Whether a repeated pair is rejected or ignored is up to
        /// sp_inserta_rol_vista; any error is logged and rethrown.
        /// </summary>
        public void InsertaRolVista(RolVistas rolVistas)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_inserta_rol_vista";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rolVistas.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_vista", rolVistas.IdVista);
                    cmd.Parameters["@p_id_vista"].Direction = ParameterDirection.Input;
                    // The affected-row count is discarded, so this method gives the caller no sign
                    // of whether a row was added.
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-InsertaRolVista, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the link for the exact IdRol and IdVista pair given; errors are logged and
        /// rethrown as in the other methods.
        /// </summary>
        public void EliminaRolVista(RolVistas rolVistas)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_elimina_rol_vista";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rolVistas.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_vista", rolVistas.IdVista);
                    cmd.Parameters["@p_id_vista"].Direction = ParameterDirection.Input;
                    // The count is ignored, so removing a pair that does not exist ends quietly
                    // unless the procedure itself raises an error.
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-EliminaRolVista, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites the role named by IdRol with Rol and Activo. All three values are always
        /// sent, so a caller changing only one of them must pass the current values of the others.
        /// </summary>
        public void ActualizaRol(Api.Models.Roles.Roles roles)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_actualiza_roles";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", roles.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_rol", roles.Rol);
                    cmd.Parameters["@p_rol"].Direction = ParameterDirection.Input;
                    // Activo is bound as a .NET bool, and AddWithValue picks the parameter type
                    // from it.
                    cmd.Parameters.AddWithValue("@p_activo", roles.Activo);
                    cmd.Parameters["@p_activo"].Direction = ParameterDirection.Input;
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("RolContext-ActualizaRol, Error: " + e.Message, 3);
                    throw;
                }
            }
        }
    }
}
