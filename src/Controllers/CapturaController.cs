/*
 * Admin-only POST endpoints that insert a batch of captures, search captures and update one
 * capture, each delegating to CapturaContext resolved from the request services. Every action has
 * the same shape: call the context inside try, then answer 200 with JSON. Writes return
 * success=true and the search returns its list under "capturas". On any exception the action logs
 * with type 3 and answers 500 with error and message. The Captura model serves as the insert item,
 * the update body and the search result row.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Api.Models.Captura;
using Api.Utils;
using Api.Context;
using Microsoft.AspNetCore.Cors;
using Newtonsoft.Json;
using Api.Models.Log;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Captura")]
    [ApiController]
    public class CapturaController : ControllerBase
    {
        /// <summary>
        /// Passes the whole posted list to the context in one call. success=true is returned only
        /// if that call finishes without throwing.
        /// </summary>
        [Route("InsertaCapturas")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult InsertaCapturas([FromBody] List<Captura> capturas)
        {
            ActionResult response;
            Log log = new Log();
            CapturaContext capturaContext = (CapturaContext)HttpContext.RequestServices.GetService(typeof(CapturaContext));
            try
            {
                capturaContext.InsertaCapturas(capturas);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // The tag names the controller and action so the console line can be traced back
                // to this endpoint.
                log.RegistraLog("CapturaController-InsertaCaptura, Error: " + ex.Message, 3);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { error = true, message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
            return response;
        }

        /// <summary>
        /// The BusquedaCaptura body (Indicador, Tipo, Capturista) goes unchanged to the context as
        /// the search criteria.
        /// </summary>
        [Route("ObtieneCapturasCapturistas")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult ObtieneCapturasCapturistas([FromBody] BusquedaCaptura busquedaCaptura)
        {
            ActionResult response;
            Log log = new Log();
            CapturaContext capturaContext = (CapturaContext)HttpContext.RequestServices.GetService(typeof(CapturaContext));
            try
            {
                List<Captura> capturas = capturaContext.ObtieneCapturasCapturistas(busquedaCaptura);
                // An empty match serializes as {"capturas":[]}, still with status 200.
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { capturas = capturas }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ObtieneCapturasCapturistas, Error: " + ex.Message, 3);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { error = true, message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
            return response;
        }

        /// <summary>
        /// The controller checks neither IdCaptura nor any other field before delegating the
        /// update.
        /// </summary>
        [Route("ActualizaCaptura")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult ActualizaCaptura([FromBody] Captura captura)
        {
            ActionResult response;
            Log log = new Log();
            CapturaContext capturaContext = (CapturaContext)HttpContext.RequestServices.GetService(typeof(CapturaContext));
            try
            {
                capturaContext.ActualizaCaptura(captura);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ActualizaCaptura, Error: " + ex.Message, 3);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { error = true, message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
            return response;
        }
    }
}
