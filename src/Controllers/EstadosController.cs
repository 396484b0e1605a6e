/*
 * Lists the states from EstadosContext through an admin-only POST endpoint. The controller
 * resolves the context per request, calls ObtieneEstados, and serializes the List<Estados> wrapped
 * as {"response": [...]}, status 200. A failure anywhere in the try is logged with its message and
 * returned as {"errorSistema": true, "msg": ...} with status 500, so clients can tell the two
 * shapes apart by the errorSistema key.
 */
using Api.Context;
using Api.Models.Estados;
using Api.Models.Log;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Api.Controllers
{

    [EnableCors("APICorsPolicy")]
    [Route("api/Estados")]
    [ApiController]
    public class EstadosController : ControllerBase
    {
        [Route("ObtieneEstados")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneEstados()
        {
            ActionResult actionResult;
            Log log = new Log();
            // This lookup sits outside the try; a null context only fails at the call below, which
            // is inside it and so becomes a 500.
            EstadosContext context = HttpContext.RequestServices.GetService(typeof(EstadosContext)) as EstadosContext;
            try
            {
                List<Estados> response = context.ObtieneEstados();

                // Wrapping the list in an anonymous object makes the JSON root an object, not a
                // bare array.
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { response }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                log.RegistraLog("EstadosController-ObtieneEstados, Error: " + e.Message, 3);
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { errorSistema = true, msg = e.Message })
                    ,
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
                return actionResult;
            }
            return actionResult;
        }

    }

}
