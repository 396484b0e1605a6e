/*
 * Sets up the API's services and request pipeline. ConfigureServices builds one shared instance of
 * each data context from the DefaultConnection string and binds MailSettings for the mail service.
 * It also sets JWT bearer validation against the same Jwt settings LoginController signs with,
 * then adds the Admin and User policies, a CORS policy admitting any origin, method and header,
 * and the controllers. Configure puts routing first, so that CORS, authentication and
 * authorization all run against the endpoint already selected.
 */
using Api.Context;
using Api.Services;
using Api.Settings;
using Api.Utils;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System.Text;

namespace Api
{
    /// <summary>
    /// Registers the data contexts, the mail service, JWT bearer authentication with the Admin and
    /// User policies, the "APICorsPolicy" CORS policy and the controllers.
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The connection string and the mail, Jwt and authorization settings below are all read
        /// from this configuration.
        /// </summary>
        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            // Every controller takes its context from HttpContext.RequestServices; each one opens
            // its own connection per call, so one instance serves all requests.
            string connectionString = Configuration.GetConnectionString("DefaultConnection");
            // Registered as ready-made instances, so the container neither builds nor disposes
            // them, and a changed connection string takes effect only after a restart.
            services.AddSingleton(new ActividadLaboralContext(connectionString));
            services.AddSingleton(new BancosContext(connectionString));
            services.AddSingleton(new CapturaContext(connectionString));
            services.AddSingleton(new CodigoPostalContext(connectionString));
            services.AddSingleton(new EstadoCivilContext(connectionString));
            services.AddSingleton(new EstadosContext(connectionString));
            services.AddSingleton(new EstatusContext(connectionString));
            services.AddSingleton(new GradoEstudiosContext(connectionString));
            services.AddSingleton(new ProductosContext(connectionString));
            services.AddSingleton(new PuestosContext(connectionString));
            services.AddSingleton(new ReferidosContext(connectionString));
            services.AddSingleton(new ReportesContext(connectionString));
            services.AddSingleton(new RolContext(connectionString));
            services.AddSingleton(new SucursalesContext(connectionString));
            services.AddSingleton(new UsuarioContext(connectionString));
            services.AddSingleton(new VistasContext(connectionString));

            // Binds by section name; a missing MailSettings section leaves every property at its
            // default instead of failing at startup.
            services.Configure<MailSettings>(Configuration.GetSection("MailSettings"));
            // Transient: each resolve builds a new MailService.
            services.AddTransient<IMailService, MailService>();

            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                .AddJwtBearer(options =>
                {
                    // All four checks are on, so a token passes only if its issuer, audience and
                    // signature match LoginController's settings and it has not expired. The
                    // handler's default clock skew still accepts a token for up to five minutes
                    // past its 30-minute expiry.
                    options.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuer = true,
                        ValidateAudience = true,
                        ValidateLifetime = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = Configuration["Jwt:Issuer"],
                        ValidAudience = Configuration["Jwt:Audience"],
                        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Configuration["Jwt:SecretKey"]))
                    };
                });
            // Controller attributes refer to these policies by the Policies.Admin and
            // Policies.User names; the requirements themselves come from AdminPolicy and
            // UserPolicy.
            services.AddAuthorization(config =>
            {
                config.AddPolicy(Policies.Admin, Policies.AdminPolicy());
                config.AddPolicy(Policies.User, Policies.UserPolicy());
            });

            services.AddCors(options =>
            {
                // A named policy reached through [EnableCors("APICorsPolicy")] on controllers such
                // as LoginController; renaming it here means renaming those attributes too.
                options.AddPolicy("APICorsPolicy", builder =>
                {
                    builder.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader();
                });
            });
            services.AddControllers();
        }

        public void Configure(IApplicationBuilder app)
        {
            // UseCors, UseAuthentication and UseAuthorization must sit between UseRouting and
            // UseEndpoints so they see the chosen endpoint and its attributes. Authentication must
            // also come before authorization, or protected endpoints would see only an anonymous
            // user.
            app.UseRouting();
            // No default policy is registered, so this applies only the endpoint-level
            // [EnableCors] policy, and endpoints without one get no CORS headers.
            app.UseCors();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
