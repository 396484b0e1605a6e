/*
 * Runs MySQL stored procedures for reporting and turns their results into model lists, a DataTable
 * or one average value. Each public method builds a command from a date range plus one filter,
 * either the branch list or the capturer. It executes the command on a connection from
 * GetConnection and maps every row by column name. Six list reports share one 41-column mapping
 * into EstructuraReportes, and ReporteProcesadas reads five more columns. The connection string
 * set by the constructor and the Log instance are the only shared state, and no method depends on
 * another having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;
using Api.Models.Reportes;
using MySql.Data.MySqlClient;

namespace Api.Context
{
    /// <summary>
    /// Runs the reporting stored procedures and maps their result rows into report models. Every
    /// public method opens its own connection, so an instance carries no open connection between
    /// calls. Every method also catches all exceptions, logs them and rethrows them, so no partial
    /// result is returned.
    /// </summary>
    public class ReportesContext
    {
        /// <summary>
        /// GetConnection reads this each time it builds a connection. A change after construction
        /// applies to the next report call, not to one already running.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// One Log per context, shared by every catch block in the class. Each of them passes 3 as
        /// the second argument to RegistraLog, so all report failures are logged with that same
        /// value.
        /// </summary>
        public Log log = new Log();

        /// <summary>
        /// Only stores the string. Nothing connects here, so a wrong string first shows up when a
        /// report method builds or opens its connection.
        /// </summary>
        public ReportesContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection on every call. The caller opens it and its using
        /// block disposes it, so no two reports ever share one connection object.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Branch-filtered capture report from sp_reporte_captura_dratarel. The column mapping
        /// below must match the procedure's result set name for name: a missing column throws on
        /// its indexer and ends the report with that error.
        /// </summary>
        public List<EstructuraReportes> ReporteCapturaDratarel(ParametrosReportes ParametrosReportes)
        {
            // Rows are appended in the order the procedure returns them, with no sorting or
            // de-duplication here. An empty result set gives an empty list, not null.
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                // The command gets its connection only after Open succeeds inside the try block,
                // so a failed Open never leaves a half-set-up command in use.
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    // Open is inside the try block, so an unreachable server is logged and then
                    // thrown.
                    conn.Open();
                    cmd.Connection = conn;

                    // With CommandType.StoredProcedure the text is taken as a procedure name, and
                    // the driver calls it with the parameters added below, matched by name. A
                    // renamed procedure or parameter on the server fails at ExecuteReader.
                    cmd.CommandText = "sp_reporte_captura_dratarel";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Both dates go in exactly as the caller set them. AddWithValue infers the
                    // MySQL type from each value's runtime type, and any check that the start is
                    // not after the end belongs to the procedure, since none happens here.
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    // The branch filter travels as a single parameter value, in whatever form
                    // ParametrosReportes holds it, and the procedure is left to interpret it.
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    // The reader is forward-only and is disposed before the connection's using
                    // block ends. The whole result set is consumed inside this block, so the list
                    // is complete before the connection closes.
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        // Each Read advances one row and returns false once rows run out. The loop
                        // therefore adds exactly one EstructuraReportes per returned row.
                        while (rdr.Read())
                        {
                            // ToString on a NULL column (DBNull) gives an empty string, so every
                            // nullable text column arrives as "" rather than null. Values the
                            // driver returns as DateTime become text formatted by the current
                            // culture, so FechaNacimiento and the other dates are strings whose
                            // layout depends on the server's culture settings.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only ex.Message reaches the log, not the stack trace or inner exceptions.
                    // The bare throw keeps the original exception and stack for the caller.
                    log.RegistraLog("ReportesContext-ReporteCapturaDratarel, Error: " + ex.Message, 3);
                    throw;
                }
                // Reached only when every row mapped without error. The returned list is new on
                // each call and belongs to the caller.
                return Reporteprincipal;
            }
        }

        /// <summary>
        /// Same 41-column mapping as the branch reports, but it filters by capturer instead of by
        /// branch. The third parameter is p_capturista from ParametrosReportes.Capturista, and
        /// IdSucursales is not sent to sp_reporte_captura.
        /// </summary>
        public List<EstructuraReportes> ReporteCaptura(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    // This procedure must take p_capturista as its third input; sending
                    // p_id_sucursales here instead would not match its parameter list.
                    cmd.CommandText = "sp_reporte_captura";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    // The capturer value going in and the capturista column read back per row are
                    // separate things. The input only filters; each row's Capturista comes from
                    // the result set.
                    cmd.Parameters.AddWithValue("@p_capturista", ParametrosReportes.Capturista);
                    cmd.Parameters["@p_capturista"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // The two credit flags test for the exact text "1". A column returning
                            // 1 gives "1" and so true, while 0, NULL (which becomes "") or any
                            // other text gives false. There is no third state for an unknown
                            // value.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString()
                            });
                        }
                    }                   
                }
                catch (Exception ex)
                {
                    // The label names this method so its failures can be told apart from the other
                    // reports in the log.
                    log.RegistraLog("ReportesContext-ReporteCaptura, Error: " + ex.Message, 3);
                    throw;
                }
                // An empty list here means the capturer had no rows in the range, not that an
                // error happened, since every error leaves through the throw above.
                return Reporteprincipal;
            }
        }

        /// <summary>
        /// Runs sp_reporte_pendientes with the same three inputs as the branch capture report and
        /// maps the same 41 columns. Which rows count as pending is decided entirely by the
        /// procedure.
        /// </summary>
        public List<EstructuraReportes> ReportePendientes(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_pendientes";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // IngresoMensual goes through two steps. An empty string, including a
                            // NULL column, becomes 0, and anything else goes to Int32.Parse. So
                            // "15000" gives 15000, NULL gives 0, and "15000.50" or "15,000" throws
                            // a FormatException that ends the whole report through the catch
                            // below.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and then rethrown unchanged, so the caller never
                    // receives the rows mapped before the failing one.
                    log.RegistraLog("ReportesContext-ReportePendientes, Error: " + ex.Message, 3);
                    throw;
                }
                return Reporteprincipal;
            }
        }

        /// <summary>
        /// Calls sp_reporte_pendientes_ejecutivo with the same date range and branch inputs as
        /// ReportePendientes. It maps every row through the same 41-column initializer into
        /// EstructuraReportes.
        /// </summary>
        public List<EstructuraReportes> ReportePendientesEjecutivo(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_pendientes_ejecutivo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Pendiente, Estatus and Comentarios are kept as plain text, unlike
                            // the two credit flags and IngresoMensual. Any value the procedure
                            // returns for them passes through without conversion and cannot make
                            // the mapping throw.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("ReportesContext-ReportePendientes, Error: " + ex.Message, 3);
                    throw;
                }
                return Reporteprincipal;
            }
        }


        /// <summary>
        /// The only list report that reads five extra columns: adicional and asistencia as flags,
        /// the capturer's and validator's product, and the branch name. Its procedure must return
        /// all 46 columns, or the first missing name throws.
        /// </summary>
        public List<EstructuraReportes> ReporteProcesadas(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_procesadas";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Adicional and Asistencia use the same exact-"1" test as the credit
                            // flags. A row whose four flag columns read "1", "0", "" and "1" maps
                            // to true, false, false, true. NombreSucursal lets one result mix rows
                            // from several branches and still show each row's branch.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString(),
                                Adicional = rdr["adicional"].ToString().Equals("1") ? true : false,
                                Asistencia = rdr["asistencia"].ToString().Equals("1") ? true : false,
                                ProductoCapturista = rdr["producto_capturista"].ToString(),
                                ProductoValidador = rdr["producto_validador"].ToString(),
                                NombreSucursal = rdr["nombre_sucursal"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure, such as a bad ingreso_mensual, is logged and rethrown.
                    log.RegistraLog("ReportesContext-ReporteProcesadas, Error: " + ex.Message, 3);
                    throw;
                }
                return Reporteprincipal;
            }
        }

        /// <summary>
        /// Runs sp_reporte_aprobadas with the three branch-report inputs and the 41-column mapping.
        /// The procedure alone decides what counts as approved.
        /// </summary>
        public List<EstructuraReportes> ReporteAprobadas(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Reporteprincipal = new List<EstructuraReportes>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_aprobadas";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Any change to a column name in this initializer has to be mirrored
                            // in sp_reporte_aprobadas. The other list reports repeat the same
                            // names, so a shared rename needs every copy updated.
                            Reporteprincipal.Add(new EstructuraReportes()
                            {
                                Nombres = rdr["nombres"].ToString(),
                                ApellidoPaterno = rdr["apellido_paterno"].ToString(),
                                ApellidoMaterno = rdr["apellido_materno"].ToString(),
                                FechaNacimiento = rdr["fecha_nacimiento"].ToString(),
                                RFC = rdr["rfc"].ToString(),
                                Correo = rdr["correo"].ToString(),
                                Celular = rdr["celular"].ToString(),
                                TelefonoFijo = rdr["telefono_fijo"].ToString(),
                                TelefonoTrabajo = rdr["telefono_trabajo"].ToString(),
                                EstadoCivil = rdr["estado_civil"].ToString(),
                                GradoEstudios = rdr["grado_estudios"].ToString(),
                                LugarNacimiento = rdr["lugar_nacimiento"].ToString(),
                                Calle = rdr["calle"].ToString(),
                                NumeroExterior = rdr["numero_exterior"].ToString(),
                                NumeroInterior = rdr["numero_interior"].ToString(),
                                Colonia = rdr["colonia"].ToString(),
                                Estado = rdr["estado"].ToString(),
                                Localidad = rdr["localidad"].ToString(),
                                CodigoPostal = rdr["codigo_postal"].ToString(),
                                Banco = rdr["banco"].ToString(),
                                ReferenciaTDC = rdr["referencia_tdc"].ToString(),
                                ReferenciaCreditoHipotecario = rdr["referencia_credito_hipotecario"].ToString().Equals("1") ? true : false,
                                ReferenciaCreditoAuto = rdr["referencia_credito_auto"].ToString().Equals("1") ? true : false,
                                Producto = rdr["producto"].ToString(),
                                Referencia = rdr["referencia"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                IngresoMensual = string.IsNullOrEmpty(rdr["ingreso_mensual"].ToString()) ? 0 : Int32.Parse(rdr["ingreso_mensual"].ToString()),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                FolioFico = rdr["folio_fico"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                FechaCaptura = rdr["fecha_captura"].ToString(),
                                FechaSanitizacion = rdr["fecha_sanitizacion"].ToString(),
                                Pendiente = rdr["pendiente"].ToString(),
                                Comentarios = rdr["comentarios"].ToString(),
                                ActividadLaboral = rdr["actividad_laboral"].ToString(),
                                CodigoPostalLaboral = rdr["codigo_postal_laboral"].ToString(),
                                DependientesEconomicos = rdr["dependientes_economicos"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the other reports, only the message is logged, and the caller receives
                    // the original exception.
                    log.RegistraLog("ReportesContext-ReporteAprobadas, Error: " + ex.Message, 3);
                    throw;
                }
                return Reporteprincipal;
            }
        }

        /// <summary>
        /// Table form of the branch capture report for export. It runs the same procedure with the
        /// same parameters as ReporteCapturaDratarel but keeps the raw columns.
        /// </summary>
        public DataTable ReporteCapturaDratarelTable(ParametrosReportes ParametrosReportes)
        {
            // Columns and their types come from the result set itself. A column that is added or
            // renamed in the procedure shows up here with no code change, whereas the list form
            // throws on a name it cannot find.
            DataTable dt = new DataTable();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_captura_dratarel";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    // The adapter is built around cmd as its select command, so it runs the same
                    // procedure call set up above. It is disposed right after filling.
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        // Fill works on the already open connection and leaves it open, so the
                        // using block on conn still owns closing it. If Fill fails partway, the
                        // error is logged and rethrown.
                        da.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("ReportesContext-ReporteCapturaDratarelTable, Error: " + ex.Message, 3);
                    throw;
                }

                // If the procedure returns no rows, Fill still adds the result's columns, so the
                // caller gets a table with headers and zero rows.
                return dt;
            }
        }

        /// <summary>
        /// Reads a single average from sp_promedio_autenticacion, using the same date range and
        /// branch inputs as the list reports.
        /// </summary>
        public PromedioReporte PromedioAutenticacion(ParametrosReportes ParametrosReportes)
        {
            // Promedio keeps whatever value a new PromedioReporte has until a row is read. When
            // the procedure returns no rows, the caller gets that value back, not an error.
            PromedioReporte respuesta = new PromedioReporte();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_promedio_autenticacion";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    

                    // A missing promedio column throws on its indexer. The error is logged and
                    // rethrown.
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        // Every row overwrites Promedio, so only the last row's value survives.
                        // With rows 4.5 and then 7.25, the result is 7.25.
                        while (rdr.Read())
                        {
                            // Double.Parse reads the text with the current culture. A value like
                            // "12.5" parses to 12.5 only where the period is the decimal
                            // separator, and where it is not the parse fails into the catch. A
                            // NULL column gives "" and so 0.
                            respuesta.Promedio = string.IsNullOrEmpty(rdr["promedio"].ToString()) ? 0 : Double.Parse(rdr["promedio"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The label tells this average apart from the approval average in the log.
                    log.RegistraLog("ReportesContext-PromedioAutenticacion, Error: " + ex.Message, 3);
                    throw;
                }

                // The caller cannot tell 0 from a NULL average apart from 0 from a real zero,
                // because both produce the same value here.
                return respuesta;
            }
        }

        /// <summary>
        /// Same flow as PromedioAutenticacion but against sp_promedio_aprobacion. The two methods
        /// differ only in procedure name and log label, so a change to one usually needs the same
        /// change in the other.
        /// </summary>
        public PromedioReporte PromedioAprobacion(ParametrosReportes ParametrosReportes)
        {
            PromedioReporte respuesta = new PromedioReporte();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_promedio_aprobacion";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;


                    // The reader is consumed fully inside this block before the connection is
                    // disposed, as in every other reader-based method in this class.
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Same last-row-wins rule as the authentication average. NULL becomes
                            // 0, and text that Double.Parse cannot read throws into the catch
                            // below.
                            respuesta.Promedio = string.IsNullOrEmpty(rdr["promedio"].ToString()) ? 0 : Double.Parse(rdr["promedio"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged with this method's own label, then rethrown, so no default average is
                    // returned on failure.
                    log.RegistraLog("ReportesContext-PromedioAprobacion, Error: " + ex.Message, 3);
                    throw;
                }

                return respuesta;
            }
        }

        /// <summary>
        /// Takes ParametrosConversiones instead of ParametrosReportes but sends the same three
        /// inputs, to sp_reporte_captura_productos. It maps only eleven columns into
        /// RespuestaConversiones.
        /// </summary>
        public List<RespuestaConversiones> ReporteConversiones(ParametrosConversiones ParametrosConversiones)
        {
            List<RespuestaConversiones> Respuesta = new List<RespuestaConversiones>();

            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;

                    cmd.CommandText = "sp_reporte_captura_productos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The parameter names match those of the other branch reports, so the
                    // procedure must declare p_fecha_inicio, p_fecha_fin and p_id_sucursales.
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", ParametrosConversiones.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", ParametrosConversiones.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", ParametrosConversiones.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Every column is copied as text, with no flag or number parsing.
                            // Unlike the other list reports, no row value can cause a
                            // FormatException here, and only a missing column name can make the
                            // mapping throw.
                            Respuesta.Add(new RespuestaConversiones ()
                            {
                                FolioFico = rdr["folio_fico"].ToString(),
                                Capturista = rdr["capturista"].ToString(),
                                ProductoCapturista = rdr["producto_capturista"].ToString(),
                                FechaCapturista = rdr["fecha_capturista"].ToString(),
                                Validador = rdr["validador"].ToString(),
                                ProductoValidador = rdr["producto_validador"].ToString(),
                                FechaValidador = rdr["fecha_validador"].ToString(),
                                Estatus = rdr["estatus"].ToString(),
                                NombreSucursal = rdr["nombre_sucursal"].ToString(),
                                TipoBase = rdr["tipo_base"].ToString(),
                                ReferenciaDratarel = rdr["referencia_dratarel"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged with this method's label and rethrown, so the caller never sees a
                    // partial list.
                    log.RegistraLog("ReportesContext-ReporteConversiones, Error: " + ex.Message, 3);
                    throw;
                }

                // An empty list means the procedure returned no rows for that range and filter.
                return Respuesta;
            }
        }
    }
}
