namespace Api.Models.Usuarios
{
    /// <summary>
    /// Outcome of a login: a numeric result code with a message, plus the user name and the role,
    /// user and branch ids.
    /// </summary>
    public class ResultadoLogin
    {
        /// <summary>
        /// The code's meaning is set by whatever produces this object.
        /// </summary>
        public int Resultado { get; set; }
        public string Mensaje { get; set; }
        public string Usuario { get; set; }
        public int IdRol { get; set; }
        public int IdUsuario { get; set; }
        public int IdSucursales { get; set; }
    }
}
