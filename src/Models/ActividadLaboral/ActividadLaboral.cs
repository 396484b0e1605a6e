/*
 * Row type for a work activity: a numeric id and a name.
 */
namespace Api.Models.ActividadLaboral
{
    public class ActividadLaboral
    {
        public int IdActividadLaboral { get; set; }
        public string Nombre { get; set; }
    }
}
