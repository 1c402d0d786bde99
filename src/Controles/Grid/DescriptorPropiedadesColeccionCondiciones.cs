using System;
using System.Collections;
using System.ComponentModel;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Descriptor de propiedad para una condicion de una coleccion de condiciones: una linea por
    /// condicion en el PropertyGrid.
    /// </summary>
    public class DescriptorPropiedadesColeccionCondiciones : PropertyDescriptor
    {
        IList coleccion = null;
        Condicion condicion = null;

        int indice = -1;

        /// <summary>
        /// The name is "#" and the condition's position in the collection, e.g. "#0"; the position
        /// is found by reference, so two equal conditions still get their own line.
        /// </summary>
        public DescriptorPropiedadesColeccionCondiciones(ColeccionCondiciones coll, Condicion cond) :
            this((IList)coll, cond)
        {
        }

        /// <summary>
        /// For the collections of CondicionMarcado, which are no ColeccionCondiciones.
        /// </summary>
        protected DescriptorPropiedadesColeccionCondiciones(IList coll, Condicion cond) :
            base("Condicion", null)
        {
            this.coleccion = coll;
            this.condicion = cond;
            for (int i = 0; i < coll.Count; i++)
                if (object.ReferenceEquals(coll[i], cond)) indice = i;
        }

        public override AttributeCollection Attributes
        {
            get { return new AttributeCollection(null); }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return this.coleccion.GetType(); }
        }

        public override string DisplayName
        {
            get { return Name; }
        }

        public override string Description
        {
            get { return condicion.ToString(); }
        }

        public override object GetValue(object component)
        {
            return this.condicion;
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "#" + indice.ToString(); }
        }

        public override Type PropertyType
        {
            get { return this.condicion.GetType(); }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
        }
    }
}
