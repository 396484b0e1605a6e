/*
 * Receives job-application and contact form posts and hands them to the injected IMailService,
 * which builds and sends the mail. A completed send gives 200 with {"success":true}. A faulted
 * send gives 500 with the raw exception message as plain text, unlike the JSON error bodies of the
 * other controllers. These actions carry no Authorize attribute of their own.
 */
using Api.Models.Correo;
using Api.Services;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Correo")]
    [ApiController]
    public class CorreoController : ControllerBase
    {
        private readonly IMailService mailService;

        /// <summary>
        /// The service arrives by constructor injection, so IMailService must be registered in the
        /// container for this controller to be built.
        /// </summary>
        public CorreoController(IMailService mailService)
        {
            this.mailService = mailService;
        }

        /// <summary>
        /// Returns success when the service call returns, and a 500 when the send fails.
        /// </summary>
        [HttpPost("SendEmailTrabajo")]
        public async Task<ActionResult> SendEmailTrabajo([FromBody] Trabajo trabajo)
        {
            ActionResult response;
            try
            {
                await mailService.SendEmailTrabajoAsync(trabajo);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            } catch(Exception ex)
            {
                // The body is the bare exception message with content type text/plain, so clients
                // cannot parse it as JSON.
                response = new ContentResult()
                {
                    Content = ex.Message,
                    ContentType = "text/plain",
                    StatusCode = 500
                };
            }
            return response;
        }

        /// <summary>
        /// Same contract as SendEmailTrabajo, with the Contacto fields passed to the contact mail.
        /// </summary>
        [HttpPost("SendEmailContacto")]
        public async Task<ActionResult> SendEmailContacto([FromBody] Contacto contacto)
        {
            ActionResult response;
            try
            {
                await mailService.SendEmailContactoAsync(contacto);
                response = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            } catch(Exception ex)
            {
                response = new ContentResult()
                {
                    Content = ex.Message,
                    ContentType = "text/plain",
                    StatusCode = 500
                };
            }
            return response;
             
        }
    }
}
