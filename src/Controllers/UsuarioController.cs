/*
 * Serves six Admin-only POST endpoints under api/Usuario, covering login, listing, inserting,
 * updating, unlocking and an active-status check. Each endpoint resolves UsuarioContext from the
 * request services and passes the posted body to one context method unchanged. It then serializes
 * the outcome into a JSON ContentResult with status 200. Any exception, including a null context,
 * is logged at level 3 with a label of the form "UsuarioController-<method>". The error is then
 * answered with 500 and {"error":true,"e":<message>}.
 */
using System;
using System.Collections.Generic;
using Api.Context;
using Api.Models.Usuarios;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Api.Models.Log;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Usuario")]
    [ApiController]
    public class UsuarioController : ControllerBase
    {
        /// <summary>
        /// Login carries the same Admin policy as the other endpoints, so only callers already
        /// meeting that policy can reach it.
        /// </summary>
        [Route("Login")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult Login([FromBody] Login login)
        {
            ActionResult contentResult;
            Log log = new Log();
            // If UsuarioContext is not registered, this is null and the call inside the try fails
            // with NullReferenceException, which becomes a 500.
            UsuarioContext usuarioContext = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // The controller does no checking of its own on the ResultadoLogin. Whatever
                // object comes back is sent with 200, wrapped as {"resultadoLogin":...}, and only
                // an exception gives a 500.
                ResultadoLogin resultadoLogin = usuarioContext.Login(login);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { resultadoLogin }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch(Exception ex)
            {
                // The label names this method so log entries can be traced to the Login endpoint;
                // the other actions follow the same pattern with their own names.
                log.RegistraLog("UsuarioController-Login, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("ObtieneUsuarios")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ObtieneUsuarios([FromBody] Usuarios usuario)
        {
            ActionResult contentResult;
            Log log = new Log();
            UsuarioContext usuarioContext = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // The posted Usuarios is handed to the context as it is; which of its fields
                // affect the query is decided there, not here. The list is returned under the key
                // "usuarios".
                List<Usuarios> usuarios = usuarioContext.ObtieneUsuarios(usuario);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { usuarios }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioController-ObtieneUsuarios, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("InsertaUsuario")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult InsertaUsuario([FromBody] Usuarios usuario)
        {
            ActionResult contentResult;
            Log log = new Log();
            UsuarioContext usuarioContext = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // The method returns nothing, so the fixed {"result":true} reports only that no
                // exception was thrown.
                usuarioContext.InsertaUsuario(usuario);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioController-InsertaUsuario, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("ActualizaUsuario")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult ActualizaUsuario([FromBody] Usuarios usuario)
        {
            ActionResult contentResult;
            Log log = new Log();
            UsuarioContext usuarioContext = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // Like the insert, the update's success is inferred from the absence of an
                // exception.
                usuarioContext.ActualizaUsuario(usuario);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioController-ActualizaUsuario, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("Desbloquea")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult Desbloquea([FromBody] Usuarios usuarios)
        {
            ActionResult contentResult;
            Log log = new Log();
            // The local is named context here and in UsuarioActivo, but it is the same
            // UsuarioContext lookup as in the other actions.
            UsuarioContext context = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // The unlock is a void call. Its response, {"result":true}, has the same shape as
                // the insert and update responses.
                context.Desbloquea(usuarios);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioController-Desbloquea, Error: " + ex.Message, 3);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { error = true, e = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError,
                };
            }
            return contentResult;
        }

        [Route("UsuarioActivo")]
        [Authorize(Policy = "Admin")]
        [HttpPost]
        public ActionResult UsuarioActivo([FromBody] Usuarios usuarios)
        {
            ActionResult contentResult;
            Log log = new Log();
            UsuarioContext context = HttpContext.RequestServices.GetService(typeof(UsuarioContext)) as UsuarioContext;
            try
            {
                // Here the "result" key carries the context's real answer, so {"result":false} is
                // a normal 200 response and not an error. In the other actions the same key is
                // always true on success.
                bool result = context.UsuarioActivo(usuarios);
                contentResult = new ContentResult
                {
                    Content = Newtonsoft.Json.JsonConvert.SerializeObject(new { result }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK,
                };
            }
            catch (Exception ex)
            {
                // An exception here gives 500 with the error shape, which lets clients tell a
                // failed check apart from a user that is not active.
                log.RegistraLog("UsuarioController-UsuarioActivo, Error: " + ex.Message, 3);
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
