/*
 * Returns the civil status catalogue as JSON from an admin-only POST endpoint. The action gets
 * EstadoCivilContext from the request's service provider and asks it for the list. On success it
 * answers 200 with the list under a "response" key. Any exception is logged and answered as a 500
 * body holding errorSistema and the exception message.
 */
using Api.Context;
using Api.Models.CodigoPostal;
using Api.Models.Log;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;

namespace Api.Controllers
{

    [EnableCors("APICorsPolicy")]
    [Route("api/EstadoCivil")]
    [ApiController]
    public class EstadoCivilController : ControllerBase
    {
        [Route("ObtieneEstadoCivil")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneEstadoCivil()
        {
            ActionResult actionResult;
            Log log = new Log();
            // GetService returns null when the context is not registered; the call on it then
            // throws inside the try, so the caller gets a 500 rather than an unhandled error.
            EstadoCivilContext context = HttpContext.RequestServices.GetService(typeof(EstadoCivilContext)) as EstadoCivilContext;
            try
            {
                var response = context.ObtieneEstadoCivil();

                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { response }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                // Only e.Message reaches the log; the stack trace is dropped.
                log.RegistraLog("EstadoCivilController-ObtieneEstadoCivil, Error: " + e.Message, 3);
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { errorSistema = true, msg = e.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
                return actionResult;
            }
            return actionResult;
        }

    }

}
