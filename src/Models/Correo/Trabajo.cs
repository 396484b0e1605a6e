namespace Api.Models.Correo
{
    public class Trabajo
    {
        public string Nombre { get; set; }
        public string Celular { get; set; }
        public string Correo { get; set; }
        public string Horario { get; set; }
        public string Comentarios { get; set; }
        /// <summary>
        /// Title, Subheader and Description fill the [Titulo], [Subtitulo] and [Descripcion]
        /// template tokens.
        /// </summary>
        public string Title { get; set; }
        public string Subheader { get; set; }
        public string Description { get; set; }
    }
}
