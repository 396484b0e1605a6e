/*
 * Serves two Admin-only POST endpoints under api/Vistas that return view lists as JSON. The first
 * lists every view through VistasContext. The second resolves RolContext instead and returns the
 * views linked to the posted role. Both wrap results in a ContentResult with 200, and both log any
 * exception at level 3 before returning 500 with {"error":true,"e":<message>}.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Vistas;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Api.Models.Log;
using Api.Models.Roles;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Vistas")]
    [ApiController]
    public class VistasController : ControllerBase
    {
        [Route("ObtieneVistas")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ObtieneVistas()
        {
            ActionResult contentResult;
            Log log = new Log();
            // A null result from GetService is not caught here; the following call inside the try
            // turns it into a logged 500.
            VistasContext context = HttpContext.RequestServices.GetService(typeof(VistasContext)) as VistasContext;
            try
            {
                // The method takes no body, and the whole list is serialized as {"vistas":[...]}.
                List<Vistas> vistas = context.ObtieneVistas();
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { vistas }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("VistasController-ObtieneVistas, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        /// <summary>
        /// This action uses the same "vistas" key as ObtieneVistas, but its items are RolVistas,
        /// not Vistas, so clients get a different item shape from the same key name.
        /// </summary>
        [Route("ObtieneVistasPorRol")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ObtieneVistasPorRol([FromBody] Roles roles)
        {
            ActionResult contentResult;
            Log log = new Log();
            // This action depends on RolContext being resolvable; VistasContext plays no part in
            // it.
            RolContext context = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The posted Roles object goes to RolContext unchanged, and the role matching is
                // done there.
                List<RolVistas> vistas = context.ObtieneVistasPorRol(roles);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { vistas }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                // The label names this controller and action, although the failing call belongs to
                // RolContext.
                log.RegistraLog("VistasController-ObtieneVistasPorRol, Error: " + ex.Message, 3);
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
