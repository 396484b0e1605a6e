/*
 * Returns the product list from ProductosContext on an admin-only POST route. The action resolves
 * the context for the request, calls ObtieneProductos, and sends the List<Productos> as
 * {"response": [...]} with status 200. Any exception is logged with the controller and action name
 * and returned as {"errorSistema": true, "msg": ...} with status 500, so clients always receive
 * JSON, whichever branch runs.
 */
using Api.Context;
using Api.Models.Log;
using Api.Models.Productos;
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
    [Route("api/Productos")]
    [ApiController]
    public class ProductosController : ControllerBase
    {
        [Route("ObtieneProductos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneProductos()
        {
            ActionResult actionResult;
            Log log = new Log();
            // A null here, from an unregistered service, surfaces as an exception on the next call
            // and takes the 500 path.
            ProductosContext context = HttpContext.RequestServices.GetService(typeof(ProductosContext)) as ProductosContext;
            try
            {
                List<Productos> response = context.ObtieneProductos();

                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { response }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                log.RegistraLog("ProductosController-ObtieneProductos, Error: " + e.Message, 3);
                // The error body carries the exception message to the client as msg.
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
