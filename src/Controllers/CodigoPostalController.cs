/*
 * Serves one admin-only POST endpoint that looks up postal code rows through CodigoPostalContext,
 * resolved per request. It returns them as JSON under "codigosPostales". Any exception is logged
 * with type 3 and answered with a 500 JSON body holding error and message.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Api.Context;
using Api.Models.CodigoPostal;
using Api.Utils;
using Api.Models.Log;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/CodigoPostal")]
    [ApiController]
    public class CodigoPostalController : ControllerBase
    {
        [Route("ObtieneCodigosPostales")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult ObtieneCodigosPostales([FromBody] CodigoPostal codigoPostal)
        {
            ActionResult response;
            Log log = new Log();
            CodigoPostalContext codigoPostalContext = (CodigoPostalContext)HttpContext.RequestServices.GetService(typeof(CodigoPostalContext));
            try
            {
                // The posted CodigoPostal is passed as-is as the filter. Each result row uses the
                // same four fields: Colonia, Estado, Municipio and CP.
                List<CodigoPostal> codigosPostales = codigoPostalContext.ObtieneCodigosPostales(codigoPostal);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { codigosPostales = codigosPostales }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                // Like the other controllers, this uses log type 3 for caught errors.
                log.RegistraLog("CodigoPostalController-ObtieneCodigosPostales, Error: " + ex.Message, 3);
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
