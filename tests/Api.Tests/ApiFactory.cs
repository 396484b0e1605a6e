using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Runs the API's own Startup in memory, with src/appsettings.json, and calls it over HTTP.
    /// All test classes share one instance and run one after another.
    /// </summary>
    public class ApiFactory : WebApplicationFactory<Startup>
    {
        public async Task<HttpClient> ClienteAsync(string usuario = "admin", string clave = "Admin.2024")
        {
            HttpClient cliente = CreateClient();
            HttpResponseMessage respuesta = await cliente.PostAsJsonAsync("api/Login", new { UserName = usuario, Password = clave });
            string token = JObject.Parse(await respuesta.Content.ReadAsStringAsync())["token"].ToString();
            cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return cliente;
        }

        /// <summary>
        /// Runs one SQL statement on the API's database, each property of valores as a parameter,
        /// and answers the id that it inserted.
        /// </summary>
        public long EjecutaSql(string sql, object valores)
        {
            string cadena = Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection");
            using (MySqlConnection cn = new MySqlConnection(cadena))
            {
                cn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, cn);
                foreach (PropertyInfo propiedad in valores.GetType().GetProperties())
                {
                    cmd.Parameters.AddWithValue("@" + propiedad.Name, propiedad.GetValue(valores));
                }
                cmd.ExecuteNonQuery();
                return cmd.LastInsertedId;
            }
        }
    }

    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFactory>
    {
    }

    public static class Http
    {
        /// <summary>
        /// Posts the body (an object or a JToken) as JSON, checks for 200 and returns the parsed answer.
        /// </summary>
        public static async Task<JObject> PostJsonAsync(this HttpClient cliente, string ruta, object cuerpo = null)
        {
            StringContent contenido = new StringContent(JsonConvert.SerializeObject(cuerpo ?? new { }), Encoding.UTF8, "application/json");
            HttpResponseMessage respuesta = await cliente.PostAsync(ruta, contenido);
            string texto = await respuesta.Content.ReadAsStringAsync();
            Assert.True(respuesta.StatusCode == HttpStatusCode.OK, ruta + ": " + (int)respuesta.StatusCode + " " + texto);
            return JObject.Parse(texto);
        }

        /// <summary>
        /// Posts the body as JSON and checks that the API answers 500.
        /// </summary>
        public static async Task PostFallaAsync(this HttpClient cliente, string ruta, object cuerpo)
        {
            StringContent contenido = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json");
            HttpResponseMessage respuesta = await cliente.PostAsync(ruta, contenido);
            Assert.Equal(HttpStatusCode.InternalServerError, respuesta.StatusCode);
        }
    }
}
