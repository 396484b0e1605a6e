/*
 * Handles staff accounts in MySQL: signing in, reading, creating, updating, unlocking and checking
 * whether an account is active, with one stored procedure per method. Login, InsertaUsuario and
 * ActualizaUsuario pass the password through CryptoSecurity.EncryptString before binding it, so
 * the procedures receive the encrypted text, and sign-in compares it with what insert or update
 * stored. Each method opens its own connection from GetConnection and disposes it before
 * returning; the shared state is just ConnectionString and the log field. Login and Desbloquea put
 * the whole connection inside their try, while the other methods start the try after the
 * connection is created.
 */
using Api.Models.Log;
using Api.Models.Usuarios;
using Api.Utils;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    /// <summary>
    /// Data access for staff accounts: sign-in, listing, insert, update, unlock and active check.
    /// Every failure is logged at level 3 and rethrown.
    /// </summary>
    public class UsuarioContext
    {
        /// <summary>
        /// Read on every GetConnection call, so a change applies only to later calls.
        /// </summary>
        public string ConnectionString { get; set; }
        public Log log = new Log();

        /// <summary>
        /// Stores the string only; no connection is made here.
        /// </summary>
        public UsuarioContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, closed connection per call, which the caller's using block disposes.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Sends the user name and the encrypted password to sp_logeo and copies the returned row
        /// into a ResultadoLogin. Whether sign-in succeeded is carried in Resultado and Mensaje as
        /// set by the procedure; this method does not decide it.
        /// </summary>
        public ResultadoLogin Login(Login login)
        {
            ResultadoLogin resultadoLogin = new ResultadoLogin();
            // The try here wraps the connection as well, so a failure to create or open it is also
            // logged before it is rethrown.
            try
            {
                // Created inside the try, so a failure constructing it is logged as well.
                CryptoSecurity cryptoSecurity = new CryptoSecurity();
                using (MySqlConnection cn = GetConnection())
                {
                    MySqlCommand cmd = new MySqlCommand();
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_logeo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_usuario", login.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    // The plain Clave is not sent. sp_logeo gets the same encrypted form that
                    // InsertaUsuario and ActualizaUsuario store, and the two match only if
                    // EncryptString returns the same text for the same input every time.
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(login.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        // Fields come from the last row returned. With no rows the result keeps its
                        // default values.
                        while (dr.Read())
                        {
                            // resultado, id_rol, id_usuario and id_sucursales all go through
                            // int.Parse. A row with any of them NULL or non-numeric therefore
                            // throws, and the login fails through the catch instead of returning a
                            // result.
                            resultadoLogin.Resultado = int.Parse(dr["resultado"].ToString());
                            resultadoLogin.Mensaje = dr["mensaje"].ToString();
                            resultadoLogin.Usuario = dr["usuario"].ToString();
                            resultadoLogin.IdRol = int.Parse(dr["id_rol"].ToString());
                            resultadoLogin.IdUsuario = int.Parse(dr["id_usuario"].ToString());
                            resultadoLogin.IdSucursales = int.Parse(dr["id_sucursales"].ToString());
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                log.RegistraLog("UsuarioContext-Login, Error: " + e.Message, 3);
                throw;
            }
            // Reached only when nothing was thrown, since the catch rethrows.
            return resultadoLogin;
        }

        /// <summary>
        /// Reads accounts through sp_obtiene_usuarios, filtered by usuario.IdUsuario; the procedure
        /// decides how that id narrows the rows. The password column is not mapped, so Clave is
        /// never assigned on the returned models.
        /// </summary>
        public List<Api.Models.Usuarios.Usuarios> ObtieneUsuarios(Api.Models.Usuarios.Usuarios usuario)
        {
            List<Api.Models.Usuarios.Usuarios> usuarios = new List<Api.Models.Usuarios.Usuarios>();
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_obtiene_usuarios";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // usuario is dereferenced inside the try, so a null argument becomes a
                    // NullReferenceException that is logged and rethrown.
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    // Activo is true only when the text is exactly "1". Text columns that are NULL
                    // come back as empty strings rather than null.
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Any NULL numeric column (id_puesto, id_rol, id_sucursales) throws at
                            // that row.
                            usuarios.Add(new Api.Models.Usuarios.Usuarios()
                            {
                                IdUsuario = int.Parse(dr["id_usuario"].ToString()),
                                Usuario = dr["usuario"].ToString(),
                                Nombre = dr["nombre"].ToString(),
                                ApellidoPaterno = dr["apellido_paterno"].ToString(),
                                ApellidoMaterno = dr["apellido_materno"].ToString(),
                                CorreoElectronico = dr["correo_electronico"].ToString(),
                                IdPuesto = int.Parse(dr["id_puesto"].ToString()),
                                IdRol = int.Parse(dr["id_rol"].ToString()),
                                Activo = dr["activo"].ToString().Equals("1"),
                                IdSucursales = int.Parse(dr["id_sucursales"].ToString())
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("UsuarioContext-ObtieneUsuarios, Error: " + e.Message, 3);
                    throw;
                }
                return usuarios;
            }
        }

        /// <summary>
        /// Creates an account from every field of usuario except IdUsuario and Activo. Those two
        /// are not sent, so their values for the new row are up to sp_inserta_usuario.
        /// </summary>
        public void InsertaUsuario(Api.Models.Usuarios.Usuarios usuario)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                // Built before the try, so a failure constructing CryptoSecurity propagates
                // without being logged.
                CryptoSecurity cryptoSecurity = new CryptoSecurity();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_inserta_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_usuario", usuario.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    // Encrypted here so that sp_logeo, which receives Login's encrypted input,
                    // compares like with like.
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(usuario.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre", usuario.Nombre);
                    cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_paterno", usuario.ApellidoPaterno);
                    cmd.Parameters["@p_apellido_paterno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_materno", usuario.ApellidoMaterno);
                    cmd.Parameters["@p_apellido_materno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_correo_electronico", usuario.CorreoElectronico);
                    cmd.Parameters["@p_correo_electronico"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_puesto", usuario.IdPuesto);
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_rol", usuario.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", usuario.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    // Nothing is read back, so the new account's id is not returned to the caller.
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("UsuarioContext-InsertaUsuario, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        /// <summary>
        /// Rewrites every field of the account named by IdUsuario, including Activo and the
        /// password.
        /// </summary>
        public void ActualizaUsuario(Api.Models.Usuarios.Usuarios usuario)
        {
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                CryptoSecurity cryptoSecurity = new CryptoSecurity();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_actualiza_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_usuario", usuario.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    // Clave is encrypted and sent on every update, so the caller must supply the
                    // password even when only other fields change.
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(usuario.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre", usuario.Nombre);
                    cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_paterno", usuario.ApellidoPaterno);
                    cmd.Parameters["@p_apellido_paterno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_materno", usuario.ApellidoMaterno);
                    cmd.Parameters["@p_apellido_materno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_correo_electronico", usuario.CorreoElectronico);
                    cmd.Parameters["@p_correo_electronico"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_puesto", usuario.IdPuesto);
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_rol", usuario.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    // Activo is bound as a .NET bool, which AddWithValue uses to pick the
                    // parameter type.
                    cmd.Parameters.AddWithValue("@p_activo", usuario.Activo);
                    cmd.Parameters["@p_activo"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", usuario.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    // The affected-row count is ignored, so an IdUsuario with no matching row
                    // produces no error from this code.
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("UsuarioContext-ActualizaUsuario, Error: " + e.Message, 3);
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the lock for IdUsuario through sp_desbloquea_usuario. Any error is logged and
        /// rethrown.
        /// </summary>
        public void Desbloquea(Api.Models.Usuarios.Usuarios usuarios)
        {
            // As in Login, the try surrounds the connection too, so a failure creating or opening
            // it is logged.
            try
            {
                using (MySqlConnection cn = GetConnection())
                {
                    MySqlCommand cmd = new MySqlCommand();
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_desbloquea_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuarios.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    // Nothing is read back and the count is discarded, so the caller cannot tell
                    // whether any row changed.
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                log.RegistraLog("UsuarioContext-Desbloquea, Error: " + e.Message, 3);
                throw;
            }
        }

        /// <summary>
        /// Returns false when no row comes back, the same as for an inactive user; a failed call
        /// is rethrown.
        /// </summary>
        public bool UsuarioActivo(Api.Models.Usuarios.Usuarios usuario)
        {
            bool activo = false;
            using (MySqlConnection cn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    cn.Open();
                    cmd.Connection = cn;
                    cmd.CommandText = "sp_usuario_activo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Each row overwrites the flag, so with several rows the last one
                            // wins. Only the text "1" counts as active; "0", NULL (empty text) or
                            // any other text gives false.
                            activo = dr["activo"].ToString().Equals("1");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log.RegistraLog("UsuarioContext-UsuarioActivo, Error: " + e.Message, 3);
                    throw;
                }
                return activo;
            }
        }
    }
}
