/*
 * Serves the education level catalogue to admin clients through a POST action.
 * GradoEstudiosContext is pulled from the request services, ObtieneGradoEstudios supplies a
 * List<GradoEstudios>, and Json.NET writes it as {"response": [...]} with status 200. An exception
 * from the lookup or serialization is caught, logged with its message, and answered as status 500
 * with {"errorSistema": true, "msg": ...}, the same error shape as the other catalogue
 * controllers.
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
using System.Collections.Generic;

namespace Api.Controllers
{

    [EnableCors("APICorsPolicy")]
    [Route("api/GradoEstudios")]
    [ApiController]
    public class GradoEstudiosController : ControllerBase
    {
        [Route("ObtieneGradoEstudios")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneGradoEstudios()
        {
            ActionResult actionResult;
            Log log = new Log();
            // When the context is not registered this is null, and the call inside the try fails
            // and is handled as a 500.
            GradoEstudiosContext context = HttpContext.RequestServices.GetService(typeof(GradoEstudiosContext)) as GradoEstudiosContext;
            try
            {
                List<GradoEstudios> response = context.ObtieneGradoEstudios();

                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { response }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                // The log text names controller and action so entries from different endpoints can
                // be told apart.
                log.RegistraLog("GradoEstudiosController-ObtieneGradoEstudios, Error: " + e.Message, 3);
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
