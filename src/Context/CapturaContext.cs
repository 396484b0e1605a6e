/*
 * Moves capture records between the program and a MySQL database through three stored procedures:
 * a batch insert, a filtered read and a single-record update. The constructor stores the
 * connection string. Every method builds a new connection from it, opens it, runs one
 * stored-procedure command with named input parameters, and disposes the connection when its using
 * block ends. The only shared state is that string and the Log instance, which each catch block
 * writes to with level 3. InsertaCapturas logs a failed record and moves on, while the read and
 * the update log the error and then rethrow it to their caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Captura;
using Api.Models.Log;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    /// <summary>
    /// No connection is held between calls, so one instance can serve many calls in sequence.
    /// ConnectionString must be set before the first call.
    /// </summary>
    public class CapturaContext
    {
        /// <summary>
        /// GetConnection reads this on every call, so a new value applies to the next connection
        /// opened, not to one already open.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Public and replaceable; each catch block below writes its message here before deciding
        /// whether to rethrow.
        /// </summary>
        public Log log = new Log();

        public CapturaContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection each time; the caller opens it and disposes it
        /// through a using block.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Runs sp_inserta_captura once per item, each on its own connection, with no transaction
        /// spanning the loop, so rows already inserted stay when a later one fails. A failing
        /// record is logged and skipped, and the method still returns normally. With three items
        /// where the second fails, the first and third are sent and the caller gets no signal. An
        /// empty list does nothing; a null list throws at the foreach, outside any catch.
        /// </summary>
        public void InsertaCapturas(List<Captura> capturas)
        {
            foreach (var captura in capturas)
            {
                // The using closes this connection at the end of each iteration, including after a
                // caught error, so connections do not pile up over a long list.
                using (MySqlConnection connection = GetConnection())
                {
                    var command = new MySqlCommand();
                    try
                    {
                        // Open sits inside the try, so an unreachable server is logged per record
                        // rather than stopping the loop.
                        connection.Open();
                        command.Connection = connection;
                        command.CommandText = "sp_inserta_captura";
                        command.CommandType = CommandType.StoredProcedure;
                        // Each name must match a parameter of sp_inserta_captura. AddWithValue
                        // takes the MySQL type from the CLR type of the value, and setting
                        // Direction to Input repeats the ADO.NET default.
                        command.Parameters.AddWithValue("@p_folio", captura.Folio);
                        command.Parameters["@p_folio"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_nombre", captura.Nombre);
                        command.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_cuenta", captura.Cuenta);
                        command.Parameters["@p_cuenta"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_producto_up", captura.ProductoUP);
                        command.Parameters["@p_producto_up"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_correo", captura.Correo);
                        command.Parameters["@p_correo"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_celular", captura.Celular);
                        command.Parameters["@p_celular"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_telefono_fijo", captura.TelefonoFijo);
                        command.Parameters["@p_telefono_fijo"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_telefono_trabajo", captura.TelefonoTrabajo);
                        command.Parameters["@p_telefono_trabajo"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_costo", captura.Costo);
                        command.Parameters["@p_costo"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_flag_actividad", captura.FlagActividad);
                        command.Parameters["@p_flag_actividad"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_banco_emisor", captura.BancoEmisor);
                        command.Parameters["@p_banco_emisor"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_condicion_tdc_adicional", captura.CondicionTDCAdicional);
                        command.Parameters["@p_condicion_tdc_adicional"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_seg_revolvencia", captura.SegRevolvencia);
                        command.Parameters["@p_seg_revolvencia"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_saldo", captura.Saldo);
                        command.Parameters["@p_saldo"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_propension", captura.Propension);
                        command.Parameters["@p_propension"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_antiguedad", captura.Antiguedad);
                        command.Parameters["@p_antiguedad"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_limite_credito", captura.LimiteCredito);
                        command.Parameters["@p_limite_credito"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_incremento", captura.Incremento);
                        command.Parameters["@p_incremento"].Direction = ParameterDirection.Input;
                        command.Parameters.AddWithValue("@p_tipo_base", captura.TipoBase);
                        command.Parameters["@p_tipo_base"].Direction = ParameterDirection.Input;
                        // Convert.ToDateTime parses the string with the current culture. Text it
                        // cannot read, such as an empty string, throws FormatException, so that
                        // one record is logged and not inserted.
                        command.Parameters.AddWithValue("@p_fecha_sanitizacion", Convert.ToDateTime(captura.FechaSanitizacion));
                        command.Parameters["@p_fecha_sanitizacion"].Direction = ParameterDirection.Input;
                        // Twenty values are sent; Adicional, Comentario, MSI, Agendado, IdEstatus,
                        // FechaCapturista and Capturista are not passed on insert. The
                        // affected-row count is discarded.
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged; the loop then continues with the next
                        // captura.
                        log.RegistraLog("CapturaContext-InsertaCapturas, Error: " + ex.Message, 3);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the records matching the indicator, type and capturista filters; on any error it
        /// logs and rethrows, so no partial list is returned.
        /// </summary>
        public List<Captura> ObtieneCapturasCapturistas(BusquedaCaptura busquedaCaptura)
        {
            // Stays empty, and is returned as such, when the procedure yields no rows.
            var capturas = new List<Captura>();
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_obtiene_capturas_capturista";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@p_indicador", busquedaCaptura.Indicador);
                    command.Parameters["@p_indicador"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_tipo", busquedaCaptura.Tipo);
                    command.Parameters["@p_tipo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_capturista", busquedaCaptura.Capturista);
                    command.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    // Rows are read one at a time and mapped by column name, so a column the
                    // procedure does not return throws when the first row is mapped.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL column reads as an empty string through ToString, so cuenta,
                            // saldo, antiguedad, limite_credito, incremento, id_estatus and
                            // capturista map NULL to 0. id_captura has no such guard and throws on
                            // NULL. Text that int.Parse rejects, such as 1500.50, throws and ends
                            // the whole read. Adicional and Agendado are true only for the exact
                            // text "1", so "0", NULL or "True" give false. Dates stay as strings
                            // formatted by the current culture.
                            capturas.Add(new Captura
                            {
                                IdCaptura = int.Parse(reader["id_captura"].ToString()),
                                Folio = reader["folio"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                Cuenta = string.IsNullOrEmpty(reader["cuenta"].ToString()) ? 0 : int.Parse(reader["cuenta"].ToString()),
                                ProductoUP = reader["producto_up"].ToString(),
                                Correo = reader["correo"].ToString(),
                                Celular = reader["celular"].ToString(),
                                TelefonoFijo = reader["telefono_fijo"].ToString(),
                                TelefonoTrabajo = reader["telefono_trabajo"].ToString(),
                                FechaCaptura = reader["fecha_captura"].ToString(),
                                Costo = reader["costo"].ToString(),
                                FlagActividad = reader["flag_actividad"].ToString(),
                                BancoEmisor = reader["banco_emisor"].ToString(),
                                CondicionTDCAdicional = reader["condicion_tdc_adicional"].ToString(),
                                SegRevolvencia = reader["seg_revolvencia"].ToString(),
                                Saldo = string.IsNullOrEmpty(reader["saldo"].ToString()) ? 0 : int.Parse(reader["saldo"].ToString()),
                                Propension = reader["propension"].ToString(),
                                Antiguedad = string.IsNullOrEmpty(reader["antiguedad"].ToString()) ? 0 : int.Parse(reader["antiguedad"].ToString()),
                                LimiteCredito = string.IsNullOrEmpty(reader["limite_credito"].ToString()) ? 0 : int.Parse(reader["limite_credito"].ToString()),
                                Incremento = string.IsNullOrEmpty(reader["incremento"].ToString()) ? 0 : int.Parse(reader["incremento"].ToString()),
                                Adicional = reader["adicional"].ToString().Equals("1"),
                                Comentario = reader["comentario"].ToString(),
                                MSI = reader["msi"].ToString(),
                                Agendado = reader["agendado"].ToString().Equals("1"),
                                IdEstatus = string.IsNullOrEmpty(reader["id_estatus"].ToString()) ? 0 : int.Parse(reader["id_estatus"].ToString()),
                                TipoBase = reader["tipo_base"].ToString(),
                                FechaSanitizacion = reader["fecha_sanitizacion"].ToString(),
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                Capturista = string.IsNullOrEmpty(reader["capturista"].ToString()) ? 0 : int.Parse(reader["capturista"].ToString()),
                                NombreCapturista = reader["nombre_capturista"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CapturaContext-ObtieneCapturasCapturistas, Error: " + ex.Message, 3);
                    throw;
                }
                // Returned inside the using, so the connection is disposed after the list is built
                // and before the caller receives it.
                return capturas;
            }
        }

        /// <summary>
        /// Sends 27 values for one record to sp_actualiza_captura, keyed by IdCaptura;
        /// FechaSanitizacion and FechaCaptura are not sent. Unlike InsertaCapturas, any failure is
        /// logged and rethrown. The method itself does not check how many rows were affected.
        /// </summary>
        public void ActualizaCaptura(Captura captura)
        {
            using (MySqlConnection connection = GetConnection())
            {
                var command = new MySqlCommand();
                try
                {
                    // Opening inside the try means connection failures are also logged before
                    // being rethrown.
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "sp_actualiza_captura";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@p_id_captura", captura.IdCaptura);
                    command.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_folio", captura.Folio);
                    command.Parameters["@p_folio"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_nombre", captura.Nombre);
                    command.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_cuenta", captura.Cuenta);
                    command.Parameters["@p_cuenta"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_producto_up", captura.ProductoUP);
                    command.Parameters["@p_producto_up"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_correo", captura.Correo);
                    command.Parameters["@p_correo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_celular", captura.Celular);
                    command.Parameters["@p_celular"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_telefono_fijo", captura.TelefonoFijo);
                    command.Parameters["@p_telefono_fijo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_telefono_trabajo", captura.TelefonoTrabajo);
                    command.Parameters["@p_telefono_trabajo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_costo", captura.Costo);
                    command.Parameters["@p_costo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_flag_actividad", captura.FlagActividad);
                    command.Parameters["@p_flag_actividad"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_banco_emisor", captura.BancoEmisor);
                    command.Parameters["@p_banco_emisor"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_condicion_tdc_adicional", captura.CondicionTDCAdicional);
                    command.Parameters["@p_condicion_tdc_adicional"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_seg_revolvencia", captura.SegRevolvencia);
                    command.Parameters["@p_seg_revolvencia"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_saldo", captura.Saldo);
                    command.Parameters["@p_saldo"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_propension", captura.Propension);
                    command.Parameters["@p_propension"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_antiguedad", captura.Antiguedad);
                    command.Parameters["@p_antiguedad"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_limite_credito", captura.LimiteCredito);
                    command.Parameters["@p_limite_credito"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_incremento", captura.Incremento);
                    command.Parameters["@p_incremento"].Direction = ParameterDirection.Input;
                    // Adicional and Agendado are sent as booleans; ObtieneCapturasCapturistas
                    // reads them back as true only when the column text is "1".
                    command.Parameters.AddWithValue("@p_adicional", captura.Adicional);
                    command.Parameters["@p_adicional"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_comentario", captura.Comentario);
                    command.Parameters["@p_comentario"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_msi", captura.MSI);
                    command.Parameters["@p_msi"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_agendado", captura.Agendado);
                    command.Parameters["@p_agendado"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_id_estatus", captura.IdEstatus);
                    command.Parameters["@p_id_estatus"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_tipo_base", captura.TipoBase);
                    command.Parameters["@p_tipo_base"].Direction = ParameterDirection.Input;
                    // The cast to DateTime? gives both branches of the conditional one type. A
                    // null or empty FechaCapturista yields a null value instead of a parse. Other
                    // text goes through Convert.ToDateTime with the current culture and throws
                    // FormatException into the catch when unreadable.
                    command.Parameters.AddWithValue("@p_fecha_capturista", !string.IsNullOrEmpty(captura.FechaCapturista) ? (DateTime?)Convert.ToDateTime(captura.FechaCapturista) : null);
                    command.Parameters["@p_fecha_capturista"].Direction = ParameterDirection.Input;
                    command.Parameters.AddWithValue("@p_capturista", captura.Capturista);
                    command.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Logged at level 3 like the other methods, then rethrown with its original
                    // stack, so the caller sees the failure.
                    log.RegistraLog("CapturaContext-ActualizaCaptura, Error: " + ex.Message, 3);
                    throw;
                }
            }
        }
    }
}
