/*
 * Exposes three POST endpoints under api/Puestos that list, insert and update Puestos records for
 * callers who meet the Admin policy. Each action resolves a PuestosContext from the request's
 * service provider and hands it the bound Puestos object. It then turns the outcome into a
 * hand-built JSON ContentResult. When the context call throws, the error is logged and returned as
 * a 500 body with Error and MsgError, so each endpoint answers with one of two body shapes.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Log;
using Api.Models.Puestos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    /// <summary>
    /// [ApiController] makes the Puestos parameters bind from the JSON body and answers 400 on
    /// invalid model state before any action runs. The CORS policy and the Admin authorization
    /// policy are configured outside this class.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Puestos")]
    [ApiController]
    public class PuestosController : ControllerBase
    {
        [Route("ObtienePuestos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtienePuestos(Puestos puesto)
        {
            Log log = new Log();
            // GetService with as yields null when PuestosContext is not registered. That null is
            // only dereferenced inside the try below, so it surfaces as a logged 500 rather than
            // an unhandled exception.
            PuestosContext puestoContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;
            try
            {
                // The same Puestos object serves as the filter for the listing. An empty result
                // serializes as {"Datos":[]} with status 200.
                List<Puestos> _listPuestos = puestoContext.ObtienePuestos(puesto);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _listPuestos }),
                    ContentType = "application/json",
                    StatusCode = 200
                };

            }
            catch (Exception ex)
            {
                log.RegistraLog("PuestosController-ObtienePuestos, Error: " + ex.Message,3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("InsertaPuesto")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaPuesto(Puestos puesto)
        {
            Log log = new Log();
            PuestosContext puestoContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;
            try
            {
                // Success is reported as Guarda true with no identifier, unlike InsertaRol, which
                // returns the new folio.
                puestoContext.InsertaPuesto(puesto);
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

                log.RegistraLog("PuestosController-InsertaPuesto, Error: " + ex.Message,3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("ActualizaPuesto")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaPuesto(Puestos puesto)
        {
            Log log = new Log();
            PuestosContext puestoContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;
            try
            {
                puestoContext.ActualizaPuesto(puesto);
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
                log.RegistraLog("PuestosController-ActualizaPuesto, Error: " + ex.Message,3);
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
