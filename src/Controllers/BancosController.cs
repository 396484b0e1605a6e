/*
 * Serves one admin-only POST endpoint that reads the bank list from BancosContext, resolved per
 * request, and returns it as JSON under the key "bancos". Any exception is logged with type 3 and
 * answered with a 500 JSON body of the form {error:true, message}.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Api.Context;
using Api.Models.Bancos;
using Api.Utils;
using Api.Models.Log;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Bancos")]
    [ApiController]
    public class BancosController : ControllerBase
    {
        [Route("ObtieneBancos")]
        [HttpPost]
        [Authorize(Policy = Policies.Admin)]
        public ActionResult ObtieneBancos()
        {
            ActionResult response;
            Log log = new Log();
            // A null result here, from an unregistered type, makes the call below throw inside the
            // try, which ends in the 500 branch.
            BancosContext bancosContext = (BancosContext)HttpContext.RequestServices.GetService(typeof(BancosContext));
            try
            {
                List<Models.Bancos.Bancos> bancos = bancosContext.ObtieneBancos();
                // Property names keep their casing, so each item serializes as IdBancos, Nombre
                // and RazonSocial.
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { bancos = bancos }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("BancosController-ObtieneBancos, Error: " + ex.Message, 3);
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
