namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Descriptor de propiedad para una condicion de marcado de su coleccion: una linea por
    /// condicion en el PropertyGrid.
    /// </summary>
    public class DescriptorPropiedadesColeccionCondicionesMarcado : DescriptorPropiedadesColeccionCondiciones
    {
        public DescriptorPropiedadesColeccionCondicionesMarcado(ColeccionCondicionesMarcado coll, CondicionMarcado cond) :
            base(coll, cond)
        {
        }
    }
}
