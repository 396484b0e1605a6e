/*
 * Serves the reporting queries under api/Reportes, each an Admin-only POST that forwards its
 * parameter object to the ReportesContext method of the same name. Eight of the nine actions take
 * ParametrosReportes: six return a list of EstructuraReportes and two return a single
 * PromedioReporte. ReporteConversiones takes ParametrosConversiones and returns
 * RespuestaConversiones rows. Every action places its result under Datos on success, and returns a
 * 500 body with Error and MsgError after logging when the context call throws. No state is kept
 * between requests.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Log;
using Api.Models.Reportes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    /// <summary>
    /// Routes combine this prefix with each action's own route, so ReporteCaptura answers POST
    /// api/Reportes/ReporteCaptura. [ApiController] binds each parameter from the JSON body and
    /// rejects invalid model state with 400 first.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Reportes")]
    [ApiController]
    public class ReportesController : ControllerBase
    {

        [Route("ReporteCapturaDratarel")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReporteCapturaDratarel(ParametrosReportes ParametrosReportes)
        {
            // Log is created before the try so the catch can use it; on the success path it goes
            // unused.
            Log log = new Log();
            // A null here, from an unregistered ReportesContext, only fails at the call inside the
            // try, so it is logged and answered with status 500.
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // Rows come back as EstructuraReportes, the row shape shared by all six list
                // reports in this controller.
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReporteCapturaDratarel(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // The action name in the log text is the only thing that tells these otherwise
                // identical handlers apart in the log.
                log.RegistraLog("ReportesController-ReporteCapturaDratarel, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }
        
        /// <summary>
        /// Differs from ReporteCapturaDratarel only in the context method it calls; the request and
        /// response shapes are the same.
        /// </summary>
        [Route("ReporteCaptura")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReporteCaptura(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReporteCaptura(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReportesController-ReporteCaptura, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }
        
         /// <summary>
         /// Same pattern: the ParametrosReportes body passes through unchanged, and the list is
         /// returned under Datos, as {"Datos":[]} when no rows match.
         /// </summary>
         [Route("ReportePendientes")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReportePendientes(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReportePendientes(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // Errors never reach the middleware from here. Every exception raised inside the
                // try becomes the same 500 body.
                log.RegistraLog("ReportesController-ReportePendientes, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }
        
        /// <summary>
        /// Shares its input and output types with ReportePendientes. Which rows are selected is
        /// decided inside ReportesContext.ReportePendientesEjecutivo.
        /// </summary>
        [Route("ReportePendientesEjecutivo")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReportePendientesEjecutivo(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReportePendientesEjecutivo(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReportesController-ReportePendientesEjecutivo, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("ReporteProcesadas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReporteProcesadas(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // The response wraps the list with no paging or count, so the whole result set is
                // serialized in one body.
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReporteProcesadas(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // Because the response carries ex.Message, the client sees exactly the text of the
                // exception that the context raised.
                log.RegistraLog("ReportesController-ReporteProcesadas, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }
        
        [Route("ReporteAprobadas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReporteAprobadas(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // Approved rows share EstructuraReportes with the other list reports, so one row
                // model on the client can read all six.
                List<EstructuraReportes> _Respuesta_Reporte = reportesContext.ReporteAprobadas(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReportesController-ReporteAprobadas, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        /// <summary>
        /// Unlike the list reports, this returns a single PromedioReporte. Datos therefore holds
        /// one JSON object, or null if the context returns null, rather than an array.
        /// </summary>
        [Route("PromedioAutenticacion")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult PromedioAutenticacion(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                PromedioReporte _Respuesta_Reporte = reportesContext.PromedioAutenticacion(ParametrosReportes);
                // Status 200 is set explicitly because the ContentResult is built by hand. The
                // serialized text goes out as application/json without content negotiation against
                // the request's Accept header.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReportesController-PromedioAutenticacion, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        /// <summary>
        /// Mirrors PromedioAutenticacion but calls a different context method; both keep the
        /// single-object Datos shape.
        /// </summary>
        [Route("PromedioAprobacion")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult PromedioAprobacion(ParametrosReportes ParametrosReportes)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // The shape of the average report is whatever PromedioReporte serializes to;
                // nothing is computed in the controller.
                PromedioReporte _Respuesta_Reporte = reportesContext.PromedioAprobacion(ParametrosReportes);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReportesController-PromedioAprobacion, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        /// <summary>
        /// The only action here with its own parameter type, ParametrosConversiones, and its own
        /// result row type, RespuestaConversiones, so callers send a body shaped for conversions
        /// rather than ParametrosReportes.
        /// </summary>
        [Route("ReporteConversiones")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ReporteConversiones(ParametrosConversiones ParametrosConversiones)
        {
            Log log = new Log();
            ReportesContext reportesContext = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // An empty list still yields status 200, so callers tell "no data" from failure by
                // the Error field and the status code, not by Datos.
                List<RespuestaConversiones> _Respuesta_Reporte = reportesContext.ReporteConversiones(ParametrosConversiones);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _Respuesta_Reporte }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // Errors follow the same path as the other reports: they are logged with the
                // action name, then returned with status 500 and the exception message.
                log.RegistraLog("ReportesController-ReporteConversiones, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

    }
}
