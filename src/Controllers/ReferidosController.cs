/*
 * Offers two Admin-only POST endpoints under api/Referidos: one returns Referidos rows selected by
 * a ReporteReferidos filter, and the other stores a Referidos record. Both resolve a
 * ReferidosContext per request and delegate the work to it. The result is wrapped in a JSON
 * ContentResult built with Newtonsoft, and status 500 with the exception message is returned when
 * the context throws.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Log;
using Api.Models.Referidos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Referidos")]
    [ApiController]
    public class ReferidosController : ControllerBase
    {
        [Route("ObtieneReferidos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneReferidos(ReporteReferidos reporteReferidos)
        {
            Log log = new Log();
            ReferidosContext referidosContext = HttpContext.RequestServices.GetService(typeof(ReferidosContext)) as ReferidosContext;
            try
            {
                // The filter arrives as ReporteReferidos, while the rows come back as Referidos.
                // The list is wrapped under Datos, giving {"Datos":[...]}, or {"Datos":[]} when
                // nothing matches.
                List<Referidos> _listReferidos = referidosContext.ObtieneReferidos(reporteReferidos);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _listReferidos }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("ReferidosController-ObtieneReferidos, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("InsertaReferidos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaReferidos(Referidos referidos)
        {
            Log log = new Log();
            // A missing ReferidosContext registration leaves this null, which the call inside the
            // try turns into a logged 500 response.
            ReferidosContext referidosContext = HttpContext.RequestServices.GetService(typeof(ReferidosContext)) as ReferidosContext;
            try
            {
                referidosContext.InsertaReferidos(referidos);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Guarda = true
                    }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // The log entry is prefixed with the controller and action names so it can be
                // traced to this endpoint. The client receives the same ex.Message in MsgError.
                log.RegistraLog("ReferidosController-InsertaReferidos, Error: " + ex.Message, 3);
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
