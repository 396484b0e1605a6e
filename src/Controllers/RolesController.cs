/*
 * Manages roles and their view assignments through Admin-only POST endpoints under api/Roles,
 * delegating each operation to a RolContext resolved per request. Listing returns Roles rows under
 * Datos, and inserting a role returns the Folio number that RolContext.InsertaRol produces. The
 * view-link insert, the view-link delete and the role update report success as Guarda true. Any
 * exception from the context is logged with the controller and action name and returned as status
 * 500 with Error and MsgError.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Log;
using Api.Models.Roles;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    /// <summary>
    /// [ApiController] infers body binding for the Roles and RolVistas parameters and answers 400
    /// on invalid model state before the actions run.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Roles")]
    [ApiController]
    public class RolesController : ControllerBase
    {
        [Route("ObtieneRoles")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneRoles(Roles rol)
        {
            Log log = new Log();
            // The as cast leaves rolContext null if RolContext is not registered. The call inside
            // the try then throws, and the caller receives a 500.
            RolContext rolContext = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The incoming Roles object acts as the filter for the query. A filter that
                // matches nothing returns {"Datos":[]} with status 200.
                List<Roles> _listRol = rolContext.ObtieneRoles(rol);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Datos = _listRol }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("RolesController-ObtieneRoles, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("InsertaRol")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaRol(Roles roles)
        {
            Log log = new Log();
            RolContext rolContext = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The integer from InsertaRol is returned as Folio; for example, a return of 12
                // produces the body {"Folio":12}. This is the only insert in these controllers
                // that hands back a value.
                int folio = rolContext.InsertaRol(roles);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Folio = folio
                    }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // A failed insert returns no Folio; the body carries Error true and MsgError
                // instead, so callers should check Error before reading Folio.
                log.RegistraLog("RolesController-InsertaRol, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("InsertaRolVista")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaRolVista(RolVistas rolVistas)
        {
            Log log = new Log();
            RolContext rolContext = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The whole RolVistas body is passed through, and success is reported only as
                // Guarda true, without an identifier.
                rolContext.InsertaRolVista(rolVistas);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Guarda = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("RolesController-InsertaRolVista, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        /// <summary>
        /// Deletion also answers with Guarda true, so that flag marks success in general rather
        /// than only a save.
        /// </summary>
        [Route("EliminaRolVista")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult EliminaRolVista(RolVistas rolVistas)
        {
            Log log = new Log();
            RolContext rolContext = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                rolContext.EliminaRolVista(rolVistas);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Guarda = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // A failed delete is reported like any other failure: it is logged, then answered
                // with status 500 and the exception message.
                log.RegistraLog("RolesController-EliminaRolVista, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, MsgError = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
        }

        [Route("ActualizaRol")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaRol(Roles roles)
        {
            Log log = new Log();
            RolContext rolContext = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // Update takes the same Roles type as insert but returns no Folio; only success or
                // the 500 error body comes back.
                rolContext.ActualizaRol(roles);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Guarda = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // The ActualizaRol prefix keeps update failures distinguishable from insert
                // failures in the log.
                log.RegistraLog("RolesController-ActualizaRol, Error: " + ex.Message, 3);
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
