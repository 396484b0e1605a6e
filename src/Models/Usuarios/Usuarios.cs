namespace Api.Models.Usuarios
{
    /// <summary>
    /// User record with login name, Clave, name parts, email, position, role and branch ids, and an
    /// active flag.
    /// </summary>
    public class Usuarios
    {
        public int IdUsuario { get; set; }
        public string Usuario { get; set; }
        public string Clave { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string CorreoElectronico { get; set; }
        /// <summary>
        /// IdPuesto, IdRol and IdSucursales share names with the keys of Puestos, Roles and
        /// Sucursales.
        /// </summary>
        public int IdPuesto { get; set; }
        public int IdRol { get; set; }
        public bool Activo { get; set; }
        public int IdSucursales { get; set; }
    }
}
