/*
 * Serves one admin-only POST endpoint that loads all work activities through
 * ActividadLaboralContext and returns them as JSON. The context is taken from the request's
 * service provider on each call. Any exception is logged with type 3 and returned as a 500 JSON
 * body carrying error and message.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Api.Context;
using Api.Models.ActividadLaboral;
using Api.Utils;
using Api.Models.Log;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/ActividadLaboral")]
    [ApiController]
    public class ActividadLaboralController : ControllerBase
    {
        [Route("ObtieneActividadesLaborales")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult ObtieneActividadesLaborales()
        {
            ActionResult response;
            Log log = new Log();
            // GetService returns null when the type is not registered. The call below then throws
            // inside the try, so the client still gets the 500 error shape.
            ActividadLaboralContext actividadLaboralContext = (ActividadLaboralContext)HttpContext.RequestServices.GetService(typeof(ActividadLaboralContext));
            try
            {
                List<ActividadLaboral> actividadesLaborales = actividadLaboralContext.ObtieneActividadesLaborales();
                // The anonymous wrapper names the JSON key after the variable, giving a body like
                // {"actividadesLaborales":[{"IdActividadLaboral":1,"Nombre":"..."}]}.
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { actividadesLaborales }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                log.RegistraLog("ActividadLaboralController-ObtieneActividadesLaborales, Error: " + ex.Message, 3);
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
