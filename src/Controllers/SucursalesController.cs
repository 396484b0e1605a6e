/*
 * Serves three Admin-only POST endpoints under api/Sucursales for listing, inserting and updating
 * branches. Each one resolves SucursalesContext from the request's services, calls a single
 * context method and wraps the outcome in a hand-built JSON ContentResult. Success returns 200
 * with a body, and any exception is logged at level 3 and returned as 500 with
 * {"error":true,"e":<message>}. The controller keeps no state between requests, because the log
 * and the context are fetched inside each method.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Log;
using Api.Models.Sucursales;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Sucursales")]
    [ApiController]
    public class SucursalesController : ControllerBase
    {
        /// <summary>
        /// The class-level route is prefixed to this one, so the full path is
        /// api/Sucursales/ObtieneSucursales, and it answers only POST.
        /// </summary>
        [Route("ObtieneSucursales")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ObtieneSucursales()
        {
            ActionResult contentResult;
            Log log = new Log();
            // GetService returns null when the type is not registered, and the as cast keeps that
            // null. The first call on it then happens inside the try, so the
            // NullReferenceException comes back as a 500 response.
            SucursalesContext context = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                List<Sucursales> sucursales = context.ObtieneSucursales();
                // The anonymous object takes its property name from the variable, so the body is
                // {"sucursales":[...]}; renaming the local would change the JSON key clients read.
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { sucursales }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("SucursalesController-ObtieneSucursales, Error: " + ex.Message, 3);
                // Clients are expected to tell failures apart by this error/e shape together with
                // the 500 status; the e field carries the exception's Message text.
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }

            return contentResult;
        }

        [Route("InsertaSucursal")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult InsertaSucursal([FromBody] Sucursales sucursal)
        {
            ActionResult contentResult;
            Log log = new Log();
            SucursalesContext context = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                // InsertaSucursal returns nothing, so success means only that no exception was
                // thrown. The body is then the fixed {"result":true}.
                context.InsertaSucursal(sucursal);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch(Exception ex)
            {
                log.RegistraLog("SucursalesController-InsertaSucursal, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("ActualizaSucursal")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ActualizaSucursal([FromBody] Sucursales sucursal)
        {
            ActionResult contentResult;
            Log log = new Log();
            SucursalesContext context = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                // This works the same way as the insert: a void call whose success is signalled by
                // {"result":true}, while any thrown error becomes the 500 body.
                context.ActualizaSucursal(sucursal);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("SucursalesController-ActualizaSucursal, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }
    }
}
