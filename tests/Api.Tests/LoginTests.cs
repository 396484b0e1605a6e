/*
 * Checks authentication. The login action hands out a token only for the right password. An
 * admin-only action turns away both a caller without a token and an account of role user.
 */
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class LoginTests
    {
        private readonly ApiFactory api;

        public LoginTests(ApiFactory api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Login_DaTokenSoloConLaClaveCorrecta()
        {
            HttpClient cliente = api.CreateClient();
            JObject correcta = await cliente.PostJsonAsync("api/Login", new { UserName = "admin", Password = "Admin.2024" });
            Assert.False(string.IsNullOrEmpty((string)correcta["token"]));

            // PostAsJsonAsync is used here because the status code, 401, is what this call is
            // checked on.
            HttpResponseMessage erronea = await cliente.PostAsJsonAsync("api/Login", new { UserName = "admin", Password = "otra" });
            Assert.Equal(HttpStatusCode.Unauthorized, erronea.StatusCode);
        }

        [Fact]
        public async Task AccionAdmin_RechazaSinTokenYConRolUser()
        {
            // A fresh client carries no token, so this gets 401. The role user account below is
            // signed in, so it gets 403.
            HttpResponseMessage sinToken = await api.CreateClient().PostAsync("api/Bancos/ObtieneBancos", null);
            Assert.Equal(HttpStatusCode.Unauthorized, sinToken.StatusCode);

            HttpClient usuario = await api.ClienteAsync("usuario", "Usuario.2024");
            HttpResponseMessage conRolUser = await usuario.PostAsync("api/Bancos/ObtieneBancos", null);
            Assert.Equal(HttpStatusCode.Forbidden, conRolUser.StatusCode);
        }
    }
}
