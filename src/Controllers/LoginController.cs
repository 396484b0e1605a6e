/*
 * Checks posted credentials against the account list in the Users configuration section and, on a
 * match, answers a signed JWT. Login reads that list on every call and takes the first entry whose
 * UserName and Password both equal the posted ones. It passes that entry to GenerateJWTToken,
 * which builds the token from the Jwt settings. Startup validates bearer tokens against these same
 * Jwt:Issuer, Jwt:Audience and Jwt:SecretKey values, so changing them on one side only makes every
 * issued token fail. Failures are logged and answered as a 500 JSON body.
 */
using Api.Models.Jwt;
using Api.Models.Log;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;

namespace Api.Controllers
{
    /// <summary>
    /// Issues the bearer tokens that the other controllers ask for. The accounts are the ones
    /// listed under "Users" in appsettings.json.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Login")]
    [ApiController]
    public class LoginController : ControllerBase
    {
        /// <summary>
        /// Kept as a reference instead of copying values into fields, so each call reads the
        /// configuration as it stands at that moment.
        /// </summary>
        private readonly IConfiguration configuration;

        public LoginController(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Answers 200 with { token } when UserName and Password match a listed account, else 401.
        /// The token carries the name and the account's UserRole as role.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Login([FromBody] User login)
        {
            Log log = new Log();
            try
            {
                // A missing Users section binds to null and becomes an empty list, so every login
                // then gets 401 instead of throwing.
                List<User> users = configuration.GetSection("Users").Get<List<User>>() ?? new List<User>();
                // Both fields must match exactly, with case counted; if two entries match, the
                // first in configuration order wins and its UserRole goes into the token.
                User user = users.FirstOrDefault(u => u.UserName == login.UserName && u.Password == login.Password);
                if (user == null)
                {
                    return new ContentResult()
                    {
                        Content = JsonConvert.SerializeObject(new { error = true, message = "Usuario o clave incorrectos" }),
                        ContentType = "application/json",
                        StatusCode = StatusCodes.Status401Unauthorized
                    };
                }
                // The body holds only the token; the name and role travel inside it as claims.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { token = GenerateJWTToken(user) }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                // Any failure ends here as a 500 carrying the exception text: for example, a
                // missing Jwt:SecretKey makes Encoding.UTF8.GetBytes throw, and an account without
                // UserName or UserRole makes the Claim constructor throw.
                log.RegistraLog("LoginController-Login, Error: " + ex.Message, 3);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { error = true, message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
        }

        private string GenerateJWTToken(User user)
        {
            // The key is the UTF-8 bytes of the configured text, the same derivation Startup uses,
            // so both must match byte for byte or signature validation rejects the token.
            SymmetricSecurityKey securityKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:SecretKey"]));
            // The role goes under ClaimTypes.Role so role-based policies can read it. The GUID jti
            // makes every token distinct, even two issued to the same user in the same second.
            // Expiry is 30 minutes after issue, and Startup checks it.
            JwtSecurityToken token = new JwtSecurityToken(
                issuer: configuration["Jwt:Issuer"],
                audience: configuration["Jwt:Audience"],
                claims: new[]
                {
                    new Claim(JwtRegisteredClaimNames.Sub, user.UserName),
                    new Claim("fullName", user.FullName ?? ""),
                    new Claim(ClaimTypes.Role, user.UserRole),
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
                },
                expires: DateTime.UtcNow.AddMinutes(30),
                signingCredentials: new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256));
            // WriteToken gives the compact header.payload.signature text that clients send back in
            // a Bearer header.
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
